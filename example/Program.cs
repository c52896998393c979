/*
 * Drives one round trip over the named pipe inside one process: an SMTP settings question goes
 * from client to server, and a printers-data answer comes back. Each side reads what the other
 * wrote, with Pipes packing the frames and decoding them into MessageData.
 */
using System;
using System.IO.Pipes;
using BeltaRia;

namespace BeltaRia.Example {
    // Plays both ends of the pipe: the service opens it, a client asks, the service answers.
    public static class Program {
        public static void Main() {
            NamedPipeServerStream server = null;
            IAsyncResult waiting = Pipes.CreateServerPipe(ref server, null);
            NamedPipeClientStream client = Pipes.CreateClientPipe();
            // EndWaitForConnection blocks until a client connects, so it has to come after the
            // client is created.
            server.EndWaitForConnection(waiting);

            SMTPParams smtp = new SMTPParams { ServerName = "smtp.example.org", AddressFrom = "monitor@example.org", AddressTo = new[] { "ops@example.org" } };
            byte[] question = Pipes.PackQuestion(Pipes.CreateMessage_SetSMTPParamsForNotifications(smtp));
            // Write returns before GetQuestion reads only while the frame is small; larger frames
            // need the writer on another task.
            client.Write(question, 0, question.Length);
            MessageData received = Pipes.GetQuestion(server);
            Console.WriteLine("Question: " + received.MessageType);
            Console.WriteLine("CheckEmailParams: " + ((SMTPParams)received.ObjectData).CheckEmailParams());

            byte[] answer = Pipes.PackAnswer(Pipes.CreateAnswer_PrintersData(new object[] { "Printer 1: online", "Printer 2: paper out" }));
            server.Write(answer, 0, answer.Length);
            MessageData reply = Pipes.GetAnswer(client);
            Console.WriteLine("Answer: " + reply.MessageType);
            foreach (object item in reply.ObjectDataBuffer) {
                Console.WriteLine("  " + item);
            }
            client.Dispose();
            server.Dispose();
        }
    }
}
