/*
 * Carries request and reply messages between two processes over one named pipe on the local
 * machine. A server creates or reuses a pipe instance and waits for a client asynchronously, while
 * a client connects with a short timeout. Each side then sends buffers built by PackQuestion or
 * PackAnswer and receives with GetQuestion or GetAnswer. Each frame is a serialized message behind
 * a four-byte little-endian length, zero-padded to a multiple of 16 bytes and protected with
 * ProtectedMemory. Receiving pairs an async read callback with a polling loop; the two share bytes
 * through a per-call state object guarded by one static spin lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Threading;

namespace BeltaRia {
    [Obfuscation(Feature = "preserve-identity")]
    public class Pipes {
        /// <summary>
        /// Values of usingResourceSchedule: LOCK means a thread is working on a state object's Data
        /// list, UNLOCK means the list is free.
        /// </summary>
        private const int LOCK = 1;

        private const int UNLOCK = 0;

        /// <summary>
        /// Version given to every MessageData built by the factory methods below; as a mutable
        /// static, changing it affects all messages created afterwards in this process.
        /// </summary>
        public static MessageData.DataVersion CurrentDataVersion = MessageData.DataVersion.VERSION_1;

        /// <summary>
        /// Milliseconds CreateClientPipe lets Connect wait for a server instance.
        /// </summary>
        public static readonly int CONNECTION_TIMEOUT = 500;

        /// <summary>
        /// Milliseconds GetQuestion keeps polling for a whole frame before it gives up with null;
        /// 50000 is 50 seconds.
        /// </summary>
        public static readonly int QREAD_TIMEOUT = 50000;

        /// <summary>
        /// Same deadline, used by GetAnswer on the client side.
        /// </summary>
        public static readonly int AREAD_TIMEOUT = 50000;

        /// <summary>
        /// Size in bytes of the pipe's in and out buffers and of each read buffer, so one read
        /// returns at most 65536 bytes and a larger frame arrives over several reads.
        /// </summary>
        public static readonly int MAXRXBUFFERSIZE = 65536;

        /// <summary>
        /// Spin lock shared by every reader in the process, on both the question and the answer
        /// path: CompareExchange moves it from UNLOCK to LOCK to acquire it, and Exchange sets it
        /// back to release it.
        /// </summary>
        private static int usingResourceSchedule = UNLOCK;

        /// <summary>
        /// Held as ASCII bytes and turned back into a string by both CreateServerPipe and
        /// CreateClientPipe, so the two ends open the same pipe name.
        /// </summary>
        internal static byte[] PipeName = Encoding.ASCII.GetBytes("RaldaDorStatusMonitorServicePipe");

        /// <summary>
        /// Creates the server pipe on first use and starts an asynchronous wait for a client.
        /// Because pipeServer is passed by ref, the caller keeps the new instance, and a later call
        /// with it non-null skips creation and only begins another wait. Returns null if creation
        /// throws, leaving pipeServer null. The pipe itself is the async state, so acb can reach it
        /// to end the wait.
        /// </summary>
        public static IAsyncResult CreateServerPipe(ref NamedPipeServerStream pipeServer, AsyncCallback acb) {
            if (pipeServer == null) {
                try {
                    // Grants read and write to the built-in Users group, so processes running
                    // under other accounts on the machine can open the pipe.
                    SecurityIdentifier usersSid = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);
                    PipeSecurity pipeSecurity = new PipeSecurity();
                    pipeSecurity.SetAccessRule(new PipeAccessRule(usersSid, PipeAccessRights.ReadWrite, AccessControlType.Allow));
                    // The access rule is applied only on Win32NT platforms; elsewhere null is
                    // passed and the stream gets default security.
                    if (Environment.OSVersion.Platform != PlatformID.Win32NT) {
                        pipeSecurity = null;
                    }
                    // MaxAllowedServerInstances lets several instances share the name;
                    // Asynchronous mode backs the Begin and End calls this class makes on the
                    // stream.
                    pipeServer = new NamedPipeServerStream(Encoding.ASCII.GetString(PipeName), PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.Asynchronous, MAXRXBUFFERSIZE, MAXRXBUFFERSIZE, pipeSecurity, HandleInheritability.None);
                } catch (Exception) {
                    return null;
                }
            }
            return pipeServer.BeginWaitForConnection(acb, pipeServer);
        }

        /// <summary>
        /// Opens the client end on the local machine (".") and tries to connect within
        /// CONNECTION_TIMEOUT. A failed or timed-out Connect is swallowed, so the returned stream
        /// may be unconnected. Null comes back only when constructing the stream throws.
        /// Impersonation lets the server act under the client's identity.
        /// </summary>
        public static NamedPipeClientStream CreateClientPipe() {
            NamedPipeClientStream pipeClient = null;
            try {
                pipeClient = new NamedPipeClientStream(".", Encoding.ASCII.GetString(PipeName), PipeDirection.InOut, PipeOptions.None, TokenImpersonationLevel.Impersonation);
            } catch (Exception) {
                return null;
            }
            try {
                pipeClient.Connect(CONNECTION_TIMEOUT);
            } catch (Exception) {
            }
            return pipeClient;
        }

        /// <summary>
        /// Receives one whole question frame on the server side. It returns null on timeout, on a
        /// broken pipe, or when the first read cannot start. The callback copies each read into
        /// state.Data; this loop moves those bytes into received under the spin lock. It tries to
        /// unpack whenever the total is a multiple of 16, and it polls every 5 ms until
        /// QREAD_TIMEOUT has elapsed.
        /// </summary>
        public static MessageData GetQuestion(NamedPipeServerStream pipestream) {
            PipeDataQuestion state = new PipeDataQuestion(pipestream);
            try {
                // Only InvalidOperationException is caught here; any other exception from
                // BeginRead reaches the caller.
                pipestream.BeginRead(state.AppBuffer, 0, state.AppBuffer.Length, new AsyncCallback(ReadQuestionCallback), state);
            } catch (InvalidOperationException) {
                return null;
            }
            DateTime start = DateTime.Now;
            List<byte> received = new List<byte>();
            try {
                while (DateTime.Now.Subtract(start).TotalMilliseconds < QREAD_TIMEOUT) {
                    if (state.PipeBroken) {
                        return null;
                    }
                    // The frame is not whole yet: read on once the last read's bytes are taken.
                    if (state.ReadEnded && state.Data.Count == 0) {
                        // The flag is cleared before the new read starts, so the callback's next
                        // true marks that read's completion. Requiring an empty Data keeps at most
                        // one read pending. The callback has already copied AppBuffer out, so the
                        // new read may overwrite it.
                        state.ReadEnded = false;
                        pipestream.BeginRead(state.AppBuffer, 0, state.AppBuffer.Length, new AsyncCallback(ReadQuestionCallback), state);
                    }
                    if (state.Data.Count > 0) {
                        // The lock is held while Data is copied and swapped for an empty list, so
                        // the callback cannot append in between.
                        SpinWait.SpinUntil(() => Interlocked.CompareExchange(ref usingResourceSchedule, LOCK, UNLOCK) == UNLOCK);
                        received.AddRange(state.Data.ToArray());
                        state.Data = new List<byte>();
                        Interlocked.Exchange(ref usingResourceSchedule, UNLOCK);
                        // Unprotect works only on lengths that are multiples of 16, and every sent
                        // frame is padded to one. A total such as 70 bytes therefore cannot be a
                        // whole frame. The continue skips the sleep, so the next pass can restart
                        // the read at once.
                        if (received.Count % 16 != 0) {
                            continue;
                        }
                        try {
                            // ToArray hands UnPackQuestion a copy, so its in-place Unprotect
                            // leaves received still protected. If the frame is only partly here,
                            // later bytes are appended to the protected data, and the next attempt
                            // unprotects the whole buffer again.
                            MessageData message = UnPackQuestion(received.ToArray());
                            if (message != null) {
                                return message;
                            }
                            // Null means the bytes do not yet form a message, so the loop keeps
                            // collecting.
                            continue;
                        } catch (Exception) {
                        }
                    }
                    // An unpack that throws also falls through to this sleep, and the loop keeps
                    // collecting.
                    Thread.Sleep(5);
                }
            } catch (Exception) {
                return null;
            }
            // The deadline passed without a complete message.
            return null;
        }

        /// <summary>
        /// Runs when a BeginRead started by GetQuestion completes. A positive count is copied from
        /// AppBuffer into Data under the spin lock. ReadEnded is set inside the same lock, so the
        /// polling loop never sees the flag without the bytes. Zero bytes, meaning end of stream,
        /// or an EndRead that throws and leaves the count at 0, marks the pipe broken instead.
        /// </summary>
        private static void ReadQuestionCallback(IAsyncResult ar) {
            PipeDataQuestion state = (PipeDataQuestion)ar.AsyncState;
            int bytesRead = 0;
            try {
                bytesRead = state.Server.EndRead(ar);
            } catch (Exception) {
            }
            if (bytesRead > 0) {
                SpinWait.SpinUntil(() => Interlocked.CompareExchange(ref usingResourceSchedule, LOCK, UNLOCK) == UNLOCK);
                for (int i = 0; i < bytesRead; i++) {
                    state.Data.Add(state.AppBuffer[i]);
                }
                state.ReadEnded = true;
                Interlocked.Exchange(ref usingResourceSchedule, UNLOCK);
            } else {
                state.PipeBroken = true;
            }
        }

        /// <summary>
        /// Client-side twin of GetQuestion: it uses the same polling, lock and 16-byte check, but
        /// with AREAD_TIMEOUT, ReadAnswerCallback and UnPackAnswer.
        /// </summary>
        public static MessageData GetAnswer(NamedPipeClientStream pipestream) {
            PipeDataAnswer state = new PipeDataAnswer(pipestream);
            try {
                pipestream.BeginRead(state.AppBuffer, 0, state.AppBuffer.Length, new AsyncCallback(ReadAnswerCallback), state);
            } catch (InvalidOperationException) {
                return null;
            }
            DateTime start = DateTime.Now;
            List<byte> received = new List<byte>();
            try {
                while (DateTime.Now.Subtract(start).TotalMilliseconds < AREAD_TIMEOUT) {
                    if (state.PipeBroken) {
                        return null;
                    }
                    // The frame is not whole yet: read on once the last read's bytes are taken.
                    if (state.ReadEnded && state.Data.Count == 0) {
                        state.ReadEnded = false;
                        pipestream.BeginRead(state.AppBuffer, 0, state.AppBuffer.Length, new AsyncCallback(ReadAnswerCallback), state);
                    }
                    if (state.Data.Count > 0) {
                        SpinWait.SpinUntil(() => Interlocked.CompareExchange(ref usingResourceSchedule, LOCK, UNLOCK) == UNLOCK);
                        received.AddRange(state.Data.ToArray());
                        state.Data = new List<byte>();
                        Interlocked.Exchange(ref usingResourceSchedule, UNLOCK);
                        if (received.Count % 16 != 0) {
                            continue;
                        }
                        try {
                            // When Unprotect throws inside UnPackAnswer, the exception lands in
                            // the empty catch below and the loop sleeps and keeps collecting.
                            MessageData message = UnPackAnswer(received.ToArray());
                            if (message != null) {
                                return message;
                            }
                            continue;
                        } catch (Exception) {
                        }
                    }
                    Thread.Sleep(5);
                }
            } catch (Exception) {
                return null;
            }
            return null;
        }

        /// <summary>
        /// Client-side twin of ReadQuestionCallback; it ends the read through state.Client.
        /// </summary>
        private static void ReadAnswerCallback(IAsyncResult ar) {
            PipeDataAnswer state = (PipeDataAnswer)ar.AsyncState;
            int bytesRead = 0;
            try {
                bytesRead = state.Client.EndRead(ar);
            } catch (Exception) {
            }
            if (bytesRead > 0) {
                SpinWait.SpinUntil(() => Interlocked.CompareExchange(ref usingResourceSchedule, LOCK, UNLOCK) == UNLOCK);
                for (int i = 0; i < bytesRead; i++) {
                    state.Data.Add(state.AppBuffer[i]);
                }
                state.ReadEnded = true;
                Interlocked.Exchange(ref usingResourceSchedule, UNLOCK);
            } else {
                state.PipeBroken = true;
            }
        }

        /// <summary>
        /// Builds a frame: the serialized message, preceded by its byte count as four little-endian
        /// bytes, padded with zeros to a multiple of 16, then protected in place. For a 100-byte
        /// serialization the header is 100, 0, 0, 0, and the total of 104 grows to 112 with eight
        /// zeros. A null message makes SerializeToBinary return null, and AddRange then throws.
        /// </summary>
        public static byte[] PackQuestion(MessageData vq) {
            List<byte> packet = new List<byte>();
            packet.AddRange(SerializeToBinary<MessageData>(vq));
            int length = packet.Count;
            // Each insert goes to the front, so the highest byte, inserted first, ends up fourth,
            // and the header reads lowest byte first.
            packet.Insert(0, (byte)(length >> 24 & 255));
            packet.Insert(0, (byte)(length >> 16 & 255));
            packet.Insert(0, (byte)(length >> 8 & 255));
            packet.Insert(0, (byte)(length & 255));
            // ProtectedMemory.Protect requires a length that is a multiple of 16 bytes.
            while (packet.Count % 16 != 0) {
                packet.Add(0);
            }
            byte[] buffer = packet.ToArray();
            // CrossProcess scope lets a different process, here the other end of the pipe,
            // unprotect the buffer.
            ProtectedMemory.Protect(buffer, MemoryProtectionScope.CrossProcess);
            return buffer;
        }

        /// <summary>
        /// Reverses PackQuestion. It unprotects the buffer in place, rebuilds the length from the
        /// first four bytes lowest first, and drops those bytes. It then trims trailing bytes until
        /// exactly that many remain. With 112 bytes and header 100, 0, 0, 0, 108 bytes remain and
        /// the last 8 are removed. Returns null when Unprotect throws, when fewer than 4 bytes
        /// arrive, when nothing follows the header, or when deserializing fails.
        /// </summary>
        private static MessageData UnPackQuestion(byte[] packbuffer) {
            try {
                ProtectedMemory.Unprotect(packbuffer, MemoryProtectionScope.CrossProcess);
            } catch (Exception) {
                return null;
            }
            if (packbuffer.Length < 4) {
                return null;
            }
            List<byte> payload = new List<byte>(packbuffer);
            int length = payload[0];
            payload.RemoveAt(0);
            length |= payload[0] << 8;
            payload.RemoveAt(0);
            length |= payload[0] << 16;
            payload.RemoveAt(0);
            length |= payload[0] << 24;
            payload.RemoveAt(0);
            if (payload.Count <= 0) {
                return null;
            }
            while (length != payload.Count) {
                payload.RemoveAt(payload.Count - 1);
            }
            try {
                return DeserializeFromBinary<MessageData>(payload.ToArray());
            } catch (Exception) {
                return null;
            }
        }

        /// <summary>
        /// Same framing as PackQuestion, applied to an answer message.
        /// </summary>
        public static byte[] PackAnswer(MessageData va) {
            List<byte> packet = new List<byte>();
            packet.AddRange(SerializeToBinary<MessageData>(va));
            int length = packet.Count;
            packet.Insert(0, (byte)(length >> 24 & 255));
            packet.Insert(0, (byte)(length >> 16 & 255));
            packet.Insert(0, (byte)(length >> 8 & 255));
            packet.Insert(0, (byte)(length & 255));
            while (packet.Count % 16 != 0) {
                packet.Add(0);
            }
            byte[] buffer = packet.ToArray();
            ProtectedMemory.Protect(buffer, MemoryProtectionScope.CrossProcess);
            return buffer;
        }

        /// <summary>
        /// Same decoding as UnPackQuestion, but only a deserialization failure becomes null;
        /// exceptions from Unprotect propagate to GetAnswer's loop.
        /// </summary>
        private static MessageData UnPackAnswer(byte[] packbuffer) {
            ProtectedMemory.Unprotect(packbuffer, MemoryProtectionScope.CrossProcess);
            List<byte> payload = new List<byte>(packbuffer);
            int length = payload[0];
            payload.RemoveAt(0);
            length |= payload[0] << 8;
            payload.RemoveAt(0);
            length |= payload[0] << 16;
            payload.RemoveAt(0);
            length |= payload[0] << 24;
            payload.RemoveAt(0);
            while (length != payload.Count) {
                payload.RemoveAt(payload.Count - 1);
            }
            try {
                return DeserializeFromBinary<MessageData>(payload.ToArray());
            } catch (Exception) {
                return null;
            }
        }

        /// <summary>
        /// Writes obj with a DataContractSerializer into a memory stream and returns the bytes; a
        /// null obj gives null. The pack methods use T = MessageData, which matches the type the
        /// unpack methods pass to DeserializeFromBinary.
        /// </summary>
        private static byte[] SerializeToBinary<T>(T obj) {
            if (obj == null) {
                return null;
            }
            using (MemoryStream stream = new MemoryStream()) {
                DataContractSerializer serializer = new DataContractSerializer(typeof(T));
                serializer.WriteObject(stream, obj);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Empty input returns default(T), which is null for MessageData, so an empty payload reads
        /// as no message.
        /// </summary>
        private static T DeserializeFromBinary<T>(byte[] data) {
            if (data.Length == 0) {
                return default(T);
            }
            using (MemoryStream stream = new MemoryStream()) {
                stream.Write(data, 0, data.Length);
                // Write leaves the position at the end, so the stream is rewound before ReadObject
                // reads it.
                stream.Seek(0L, SeekOrigin.Begin);
                DataContractSerializer serializer = new DataContractSerializer(typeof(T));
                return (T)serializer.ReadObject(stream);
            }
        }

        /// <summary>
        /// Question builders: each sets a Q_ message type. The setters also place the new value in
        /// ObjectData for the receiving side to read back.
        /// </summary>
        public static MessageData CreateMessage_Echo() {
            return new MessageData(CurrentDataVersion) { MessageType = MessageData.MsgType.Q_ECHO };
        }

        public static MessageData CreateMessage_PrintersData() {
            return new MessageData(CurrentDataVersion) { MessageType = MessageData.MsgType.Q_PRINTERSDATA };
        }

        public static MessageData CreateMessage_GetStatusBitMask() {
            return new MessageData(CurrentDataVersion) { MessageType = MessageData.MsgType.Q_GETSTATUSFLAGMASK };
        }

        public static MessageData CreateMessage_SetStatusBitMask(uint StatusBitMask) {
            return new MessageData(CurrentDataVersion) { MessageType = MessageData.MsgType.Q_SETSTATUSFLAGMASK, ObjectData = StatusBitMask };
        }

        public static MessageData CreateMessage_GetStatusPollingTime() {
            return new MessageData(CurrentDataVersion) { MessageType = MessageData.MsgType.Q_GETSTATUSPOLLINGTIME };
        }

        public static MessageData CreateMessage_SetStatusPollingTime(int PollingTime) {
            return new MessageData(CurrentDataVersion) { MessageType = MessageData.MsgType.Q_SETSTATUSPOLLINGTIME, ObjectData = PollingTime };
        }

        public static MessageData CreateMessage_GetSettings() {
            return new MessageData(CurrentDataVersion) { MessageType = MessageData.MsgType.Q_GETSETTINGS };
        }

        public static MessageData CreateMessage_SetSettings(uint Settings) {
            return new MessageData(CurrentDataVersion) { MessageType = MessageData.MsgType.Q_SETSETTINGS, ObjectData = Settings };
        }

        public static MessageData CreateMessage_GetVerbosity() {
            return new MessageData(CurrentDataVersion) { MessageType = MessageData.MsgType.Q_GETVERBOSITY };
        }

        public static MessageData CreateMessage_GetSMTPParamsForNotifications() {
            return new MessageData(CurrentDataVersion) { MessageType = MessageData.MsgType.Q_GETSMTPPARAMSFORNOTIFICATIONS };
        }

        public static MessageData CreateMessage_SetSMTPParamsForNotifications(SMTPParams smtpparams) {
            return new MessageData(CurrentDataVersion) { MessageType = MessageData.MsgType.Q_SETSMTPPARAMSFORNOTIFICATIONS, ObjectData = smtpparams };
        }

        public static MessageData CreateMessage_GetNotifications() {
            return new MessageData(CurrentDataVersion) { MessageType = MessageData.MsgType.Q_GETNOTIFICATIONS };
        }

        public static MessageData CreateMessage_SetNotifications(uint notifications) {
            return new MessageData(CurrentDataVersion) { MessageType = MessageData.MsgType.Q_SETNOTIFICATIONS, ObjectData = notifications };
        }

        public static MessageData CreateMessage_GetStatusNotifications() {
            return new MessageData(CurrentDataVersion) { MessageType = MessageData.MsgType.Q_GETSTATUSNOTIFICATIONS };
        }

        public static MessageData CreateMessage_SetStatusNotifications(uint statusnotifications) {
            return new MessageData(CurrentDataVersion) { MessageType = MessageData.MsgType.Q_SETSTATUSNOTIFICATIONS, ObjectData = statusnotifications };
        }

        public static MessageData CreateMessage_GetOfflineNotification() {
            return new MessageData(CurrentDataVersion) { MessageType = MessageData.MsgType.Q_GETOFFLINENOTIFICATION };
        }

        public static MessageData CreateMessage_SetOfflineNotification(bool offlinenotification) {
            return new MessageData(CurrentDataVersion) { MessageType = MessageData.MsgType.Q_SETOFFLINENOTIFICATION, ObjectData = offlinenotification };
        }

        public static MessageData CreateMessage_GetTimeSendNotifications() {
            return new MessageData(CurrentDataVersion) { MessageType = MessageData.MsgType.Q_GETTIMENOTIFICATIONS };
        }

        public static MessageData CreateMessage_SetTimeSendNotifications(uint timesendnot) {
            return new MessageData(CurrentDataVersion) { MessageType = MessageData.MsgType.Q_SETTIMENOTIFICATIONS, ObjectData = timesendnot };
        }

        /// <summary>
        /// The test-mail question carries an SMTPParams in ObjectData, in the same shape as the
        /// SMTP setter.
        /// </summary>
        public static MessageData CreateMessage_TestEmail(SMTPParams smtpp) {
            return new MessageData(CurrentDataVersion) { MessageType = MessageData.MsgType.Q_TESTEMAIL, ObjectData = smtpp };
        }

        /// <summary>
        /// Answer builders: each sets an A_ type. Get replies put the read value in ObjectData; set
        /// replies and the acknowledgement carry no payload.
        /// </summary>
        public static MessageData CreateAnswer_Ack() {
            return new MessageData(CurrentDataVersion) { MessageType = MessageData.MsgType.A_ACK };
        }

        /// <summary>
        /// Printer data travels in ObjectDataBuffer rather than in ObjectData.
        /// </summary>
        public static MessageData CreateAnswer_PrintersData(object[] mpdArray) {
            return new MessageData(CurrentDataVersion) { MessageType = MessageData.MsgType.A_PRINTERSDATA, ObjectDataBuffer = mpdArray };
        }

        public static MessageData CreateAnswer_GetStatusBitMask(uint StatusBitMask) {
            return new MessageData(CurrentDataVersion) { MessageType = MessageData.MsgType.A_GETSTATUSFLAGMASK, ObjectData = StatusBitMask };
        }

        public static MessageData CreateAnswer_SetStatusBitMask() {
            return new MessageData(CurrentDataVersion) { MessageType = MessageData.MsgType.A_SETSTATUSFLAGMASK };
        }

        public static MessageData CreateAnswer_GetStatusPollingTime(int PollingTime) {
            return new MessageData(CurrentDataVersion) { MessageType = MessageData.MsgType.A_GETSTATUSPOLLINGTIME, ObjectData = PollingTime };
        }

        public static MessageData CreateAnswer_SetStatusPollingTime() {
            return new MessageData(CurrentDataVersion) { MessageType = MessageData.MsgType.A_SETSTATUSPOLLINGTIME };
        }

        public static MessageData CreateAnswer_GetSettings(uint Settings) {
            return new MessageData(CurrentDataVersion) { MessageType = MessageData.MsgType.A_GETSETTINGS, ObjectData = Settings };
        }

        public static MessageData CreateAnswer_SetSettings() {
            return new MessageData(CurrentDataVersion) { MessageType = MessageData.MsgType.A_SETSETTINGS };
        }

        public static MessageData CreateAnswer_GetVerbosity(uint Verbosity) {
            return new MessageData(CurrentDataVersion) { MessageType = MessageData.MsgType.A_GETVERBOSITY, ObjectData = Verbosity };
        }

        public static MessageData CreateAnswer_GetNotifications(uint Notifications) {
            return new MessageData(CurrentDataVersion) { MessageType = MessageData.MsgType.A_GETNOTIFICATIONS, ObjectData = Notifications };
        }

        public static MessageData CreateAnswer_SetNotifications() {
            return new MessageData(CurrentDataVersion) { MessageType = MessageData.MsgType.A_SETNOTIFICATIONS };
        }

        public static MessageData CreateAnswer_GetStatusNotifications(uint StatusNotifications) {
            return new MessageData(CurrentDataVersion) { MessageType = MessageData.MsgType.A_GETSTATUSNOTIFICATIONS, ObjectData = StatusNotifications };
        }

        public static MessageData CreateAnswer_SetStatusNotifications() {
            return new MessageData(CurrentDataVersion) { MessageType = MessageData.MsgType.A_SETSTATUSNOTIFICATIONS };
        }

        public static MessageData CreateAnswer_GetTimeNotifications(uint TimeNotifications) {
            return new MessageData(CurrentDataVersion) { MessageType = MessageData.MsgType.A_GETTIMENOTIFICATIONS, ObjectData = TimeNotifications };
        }

        public static MessageData CreateAnswer_SetTimeNotifications() {
            return new MessageData(CurrentDataVersion) { MessageType = MessageData.MsgType.A_SETTIMENOTIFICATIONS };
        }

        public static MessageData CreateAnswer_GetOfflineNotification(bool OfflineNotification) {
            return new MessageData(CurrentDataVersion) { MessageType = MessageData.MsgType.A_GETOFFLINENOTIFICATION, ObjectData = OfflineNotification };
        }

        public static MessageData CreateAnswer_SetOfflineNotification() {
            return new MessageData(CurrentDataVersion) { MessageType = MessageData.MsgType.A_SETOFFLINENOTIFICATION };
        }

        public static MessageData CreateAnswer_GetSMTPParamsForNotifications(SMTPParams smtpparams) {
            return new MessageData(CurrentDataVersion) { MessageType = MessageData.MsgType.A_GETSMTPPARAMSFORNOTIFICATIONS, ObjectData = smtpparams };
        }

        public static MessageData CreateAnswer_SetSMTPParamsForNotifications() {
            return new MessageData(CurrentDataVersion) { MessageType = MessageData.MsgType.A_SETSMTPPARAMSFORNOTIFICATIONS };
        }

        public static MessageData CreateAnswer_TestEmail() {
            return new MessageData(CurrentDataVersion) { MessageType = MessageData.MsgType.A_TESTEMAIL };
        }

        /// <summary>
        /// Per-call state for GetQuestion, handed to BeginRead as AsyncState. The callback writes
        /// AppBuffer, Data and the two flags, and the polling loop reads them.
        /// </summary>
        [Obfuscation(Feature = "preserve-identity")]
        internal class PipeDataQuestion {
            /// <summary>
            /// Reused by every read within one GetQuestion call; its size caps a single read.
            /// </summary>
            public byte[] AppBuffer = new byte[Pipes.MAXRXBUFFERSIZE];

            public PipeDataQuestion(NamedPipeServerStream server) {
                this.Server = server;
                this.Data = new List<byte>();
            }

            /// <summary>
            /// The callback appends to this list and the loop swaps it for a fresh one, both under
            /// the spin lock.
            /// </summary>
            public List<byte> Data { get; set; }

            public bool ReadEnded { get; set; }

            public bool PipeBroken { get; set; }

            public NamedPipeServerStream Server { get; set; }
        }

        /// <summary>
        /// Client-side twin of PipeDataQuestion, used by GetAnswer and ReadAnswerCallback.
        /// </summary>
        [Obfuscation(Feature = "preserve-identity")]
        internal class PipeDataAnswer {
            public byte[] AppBuffer = new byte[Pipes.MAXRXBUFFERSIZE];

            public PipeDataAnswer(NamedPipeClientStream client) {
                this.Client = client;
                this.Data = new List<byte>();
            }

            public List<byte> Data { get; set; }

            public bool ReadEnded { get; set; }

            public bool PipeBroken { get; set; }

            public NamedPipeClientStream Client { get; set; }
        }
    }
}
