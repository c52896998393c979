/*
 * Holds the settings for sending one email over SMTP (server, port, SSL and credentials, subject
 * and body, sender, attachment paths and recipients) as a data contract that serializers can
 * persist. The constructor fills in defaults. CheckEmailParams validates the fields in a fixed
 * order and reports the first failure as a value of the nested SMTPParamsError enum, using
 * IsValidEmail for the sender and for each recipient. Equal compares two instances field by field.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Net.Mail;

namespace BeltaRia
{
    [Serializable]
    [KnownType(typeof(SMTPParams))]
    [DataContract]
    public class SMTPParams
    {

        #region SMTP

        [DataMember]
        public string ServerName { get; set; }
        [DataMember]
        public int ServerPort { get; set; }
        [DataMember]
        public bool EnableSSL { get; set; }
        [DataMember]
        public string CredentialUsername { get; set; }
        [DataMember]
        public string CredentialPassword { get; set; }
        [DataMember]
        public bool UseDefaultCredential { get; set; }
        [DataMember]
        public string Subject { get; set; }
        [DataMember]
        public string Body { get; set; }
        [DataMember]
        public string AddressFrom { get; set; }
        [DataMember]
        public string AddressFromDescription { get; set; }
        [DataMember]
        public string[] Attachments { get; set; }
        [DataMember]
        public string[] AddressTo { get; set; }



        /// <summary>
        /// Starts on port 25 with default credentials and empty, non-null strings and arrays, so
        /// Equal and the length checks can read every field without null checks.
        /// </summary>
        public SMTPParams()
        {
            ServerName = "";
            ServerPort = 25;
            EnableSSL = false;
            CredentialUsername = "";
            CredentialPassword = "";
            UseDefaultCredential = true;
            Subject = "Insert your Subject";
            Body = "Insert your Body";
            AddressFrom = "";
            AddressFromDescription = "";
            Attachments = new string[0];
            AddressTo = new string[0];
        }


        /// <summary>
        /// Returns the first problem found in this order: server, port, credentials, sender, then
        /// recipients. For example, an empty ServerName gives ERR_SERVERNAME even if every address
        /// is also invalid, and ERR_NO means that every check passed.
        /// </summary>
        public SMTPParamsError CheckEmailParams()
        {
            if (String.IsNullOrEmpty(ServerName))
                return SMTPParamsError.ERR_SERVERNAME;
            // Only zero is rejected here, so negative or out-of-range ports pass this check.
            if (ServerPort == 0)
                return SMTPParamsError.ERR_SERVERPORT;
            // Username and password are required only when SSL is on and default credentials are
            // off. With EnableSSL false, empty credentials pass.
            if (EnableSSL)
            {
                if (!UseDefaultCredential)
                {
                    if (String.IsNullOrEmpty(CredentialUsername))
                        return SMTPParamsError.ERR_CREDIANTIALS;
                    if (String.IsNullOrEmpty(CredentialPassword))
                        return SMTPParamsError.ERR_CREDIANTIALS;
                }
            }
            if (String.IsNullOrEmpty(AddressFrom))
                return SMTPParamsError.ERR_ADDRESSFROM;
            if (!IsValidEmail(AddressFrom))
                return SMTPParamsError.ERR_ADDRESSFROM_WRONG;
            // A null or empty recipient list fails before the loop, which returns at the first
            // recipient that is not a plain address.
            if (AddressTo == null || AddressTo.Length == 0)
                return SMTPParamsError.ERR_ADDRESSTO;
            for (int i = 0; i < AddressTo.Length; i++)
            {
                if (!IsValidEmail(AddressTo[i]))
                    return SMTPParamsError.ERR_ADDRESSTO_WRONG;
            }

            return SMTPParamsError.ERR_NO;
        }
        /// <summary>
        /// Throws nothing: null or malformed input makes the MailAddress constructor throw, and the
        /// catch turns that into false.
        /// </summary>
        public static bool IsValidEmail(string email)
        {
            try
            {
                var addr = new System.Net.Mail.MailAddress(email);
                return addr.Address == email;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Expects the argument and both instances' strings and arrays to be non-null, as the
        /// constructor leaves them. Strings are compared with CompareTo, and a zero result counts
        /// as equal.
        /// </summary>
        public bool Equal(SMTPParams smtptocheck)
        {

            if (this.ServerName.CompareTo(smtptocheck.ServerName) != 0)
                return false;
            if (this.ServerPort != smtptocheck.ServerPort)
                return false;
            if (this.EnableSSL != smtptocheck.EnableSSL)
                return false;
            if (this.CredentialUsername.CompareTo(smtptocheck.CredentialUsername) != 0)
                return false;
            if (this.CredentialPassword.CompareTo(smtptocheck.CredentialPassword) != 0)
                return false;
            if (this.UseDefaultCredential != smtptocheck.UseDefaultCredential)
                return false;
            if (this.Subject.CompareTo(smtptocheck.Subject) != 0)
                return false;
            if (this.Body.CompareTo(smtptocheck.Body) != 0)
                return false;
            if (this.AddressFrom.CompareTo(smtptocheck.AddressFrom) != 0)
                return false;
            if (this.AddressFromDescription.CompareTo(smtptocheck.AddressFromDescription) != 0)
                return false;
            // Arrays must match in length and element by element in the same order, so the same
            // recipients listed in a different order are unequal.
            if (this.Attachments.Length != smtptocheck.Attachments.Length)
                return false;
            for (int i = 0; i < Attachments.Length; i++)
            {
                if (this.Attachments[i].CompareTo(smtptocheck.Attachments[i]) != 0)
                    return false;
            }

            if (this.AddressTo.Length != smtptocheck.AddressTo.Length)
                return false;
            for (int i = 0; i < AddressTo.Length; i++)
            {
                if (this.AddressTo[i].CompareTo(smtptocheck.AddressTo[i]) != 0)
                    return false;
            }
            return true;
        }




        /// <summary>
        /// Each Description attribute holds readable text for its code. ERR_NO comes first and so
        /// has the underlying value 0.
        /// </summary>
        public enum SMTPParamsError
        {

            [Description("No Error")]
            ERR_NO,
            [Description("Server name field emptyor not set")]
            ERR_SERVERNAME,
            [Description ("Server port not set")]
            ERR_SERVERPORT,
            [Description("Credential fields empty or not set")]
            ERR_CREDIANTIALS,
            [Description("FROM Address field empty or not set")]
            ERR_ADDRESSFROM,
            [Description("FROM Address wrong")]
            ERR_ADDRESSFROM_WRONG,
            [Description("TO Address field empty or not set")]
            ERR_ADDRESSTO,
            [Description("TO Address wrong")]
            ERR_ADDRESSTO_WRONG,
            [Description("Generic Error")]
            ERR_GENERIC,
        }




        #endregion
    }
}
