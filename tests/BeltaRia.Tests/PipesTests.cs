using System;
using System.IO.Pipes;
using Xunit;

namespace BeltaRia.Tests {
    // Every test that opens the pipe stays in this class: the pipe's name is fixed.
    public class PipesTests {
        [Fact]
        public void QuestionAndAnswerCrossThePipeIntact() {
            NamedPipeServerStream server = null;
            IAsyncResult waiting = Pipes.CreateServerPipe(ref server, null);
            Assert.NotNull(waiting);
            using (server)
            using (NamedPipeClientStream client = Pipes.CreateClientPipe()) {
                server.EndWaitForConnection(waiting);

                SMTPParams sent = SMTPParamsTests.Valid();
                byte[] question = Pipes.PackQuestion(Pipes.CreateMessage_SetSMTPParamsForNotifications(sent));
                client.Write(question, 0, question.Length);
                MessageData received = Pipes.GetQuestion(server);
                Assert.Equal(MessageData.MsgType.Q_SETSMTPPARAMSFORNOTIFICATIONS, received.MessageType);
                Assert.True(sent.Equal((SMTPParams)received.ObjectData));

                byte[] answer = Pipes.PackAnswer(Pipes.CreateAnswer_GetStatusBitMask(0xA5u));
                server.Write(answer, 0, answer.Length);
                MessageData reply = Pipes.GetAnswer(client);
                Assert.Equal(MessageData.MsgType.A_GETSTATUSFLAGMASK, reply.MessageType);
                Assert.Equal(0xA5u, reply.ObjectData);
            }
        }
    }
}
