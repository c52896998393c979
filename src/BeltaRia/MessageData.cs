/*
 * Defines the message sent over the pipe: a version, a type that tells a question from an answer,
 * and a payload carried either as one object or as an array. The data contract attributes let a
 * data contract serializer write and rebuild it, and KnownType lets SMTPParams travel in the
 * object-typed members.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace BeltaRia {
    [Obfuscation(Feature = "preserve-identity")]
    [DataContract]
    [KnownType(typeof(SMTPParams))]
    public class MessageData {
        public MessageData(DataVersion version) {
            this.Version = version;
        }

        [DataMember]
        public DataVersion Version { get; private set; }

        [DataMember]
        public MsgType MessageType { get; set; }

        [DataMember]
        public object ObjectData { get; set; }

        [DataMember]
        public object[] ObjectDataBuffer { get; set; }

        public enum DataVersion {
            VERSION_1
        }

        /// <summary>
        /// Values follow position: Q_ECHO is 0, A_ACK is 20 and A_TESTEMAIL is 39. A question and
        /// its answer are not a fixed distance apart, as Q_SETSTATUSFLAGMASK is 3 and
        /// A_SETSTATUSFLAGMASK is 23, but Q_GETSMTPPARAMSFORNOTIFICATIONS is 9 and
        /// A_GETSMTPPARAMSFORNOTIFICATIONS is 37. Inserting a member shifts every later value.
        /// </summary>
        public enum MsgType {
            Q_ECHO,
            Q_PRINTERSDATA,
            Q_GETSTATUSFLAGMASK,
            Q_SETSTATUSFLAGMASK,
            Q_GETSTATUSPOLLINGTIME,
            Q_SETSTATUSPOLLINGTIME,
            Q_GETSETTINGS,
            Q_SETSETTINGS,
            Q_GETVERBOSITY,
            Q_GETSMTPPARAMSFORNOTIFICATIONS,
            Q_SETSMTPPARAMSFORNOTIFICATIONS,
            Q_GETNOTIFICATIONS,
            Q_SETNOTIFICATIONS,
            Q_GETSTATUSNOTIFICATIONS,
            Q_SETSTATUSNOTIFICATIONS,
            Q_GETOFFLINENOTIFICATION,
            Q_SETOFFLINENOTIFICATION,
            Q_GETTIMENOTIFICATIONS,
            Q_SETTIMENOTIFICATIONS,
            Q_TESTEMAIL,
            A_ACK,
            A_PRINTERSDATA,
            A_GETSTATUSFLAGMASK,
            A_SETSTATUSFLAGMASK,
            A_GETSTATUSPOLLINGTIME,
            A_SETSTATUSPOLLINGTIME,
            A_GETSETTINGS,
            A_SETSETTINGS,
            A_GETVERBOSITY,
            A_GETNOTIFICATIONS,
            A_SETNOTIFICATIONS,
            A_GETSTATUSNOTIFICATIONS,
            A_SETSTATUSNOTIFICATIONS,
            A_GETTIMENOTIFICATIONS,
            A_SETTIMENOTIFICATIONS,
            A_GETOFFLINENOTIFICATION,
            A_SETOFFLINENOTIFICATION,
            A_GETSMTPPARAMSFORNOTIFICATIONS,
            A_SETSMTPPARAMSFORNOTIFICATIONS,
            A_TESTEMAIL
        }
    }
}
