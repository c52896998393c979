/*
 * Checks that frames survive the trip through the real named pipe in both directions. An SMTP
 * settings question goes from client to server and a status-mask answer comes back, then the same
 * kinds of traffic repeat with payloads too large for one read. Decoded messages are compared by
 * type and content, not by bytes.
 */
using System;
using System.IO.Pipes;
using System.Threading.Tasks;
using Xunit;

namespace BeltaRia.Tests {
    // Every test that opens the pipe stays in this class: the pipe's name is fixed.
    public class PipesTests {
        [Fact]
        public void QuestionAndAnswerCrossThePipeIntact() {
            NamedPipeServerStream server = null;
            IAsyncResult waiting = Pipes.CreateServerPipe(ref server, null);
            Assert.NotNull(waiting);
            // The ref call has already set server, so this using disposes the pipe that call
            // created.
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
                // The u suffix matters: ObjectData holds a boxed uint, and a boxed int 0xA5 would
                // not compare equal to it.
                Assert.Equal(0xA5u, reply.ObjectData);

                // Frames larger than one 64 KB read take several reads; the writer waits for the reader.
                sent.Body = new string('q', 70000);
                // sent now carries the long body, so the comparison below checks the large frame.
                question = Pipes.PackQuestion(Pipes.CreateMessage_SetSMTPParamsForNotifications(sent));
                Task writing = Task.Run(() => client.Write(question, 0, question.Length));
                Assert.True(sent.Equal((SMTPParams)Pipes.GetQuestion(server).ObjectData));
                // Waiting rethrows any write failure and keeps the next frame from overlapping
                // this one.
                writing.Wait();

                answer = Pipes.PackAnswer(Pipes.CreateAnswer_PrintersData(new object[] { new string('a', 70000) }));
                writing = Task.Run(() => server.Write(answer, 0, answer.Length));
                Assert.Equal(new string('a', 70000), Pipes.GetAnswer(client).ObjectDataBuffer[0]);
                writing.Wait();
            }
        }
    }
}
