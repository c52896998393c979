/*
 * Pins the order in which CheckEmailParams applies its rules and how Equal compares two settings.
 * Valid builds settings that pass every rule, and each case breaks one or two fields of a fresh
 * copy. When two rules fail, the expected error shows which is checked first: server name, port,
 * credentials, sender, sender format, recipient list, then each recipient.
 */
using BeltaRia;
using Xunit;
using static BeltaRia.SMTPParams;

namespace BeltaRia.Tests {
    public class SMTPParamsTests {
        internal static SMTPParams Valid() {
            return new SMTPParams {
                ServerName = "smtp.example.org",
                ServerPort = 587,
                EnableSSL = true,
                UseDefaultCredential = false,
                CredentialUsername = "monitor",
                CredentialPassword = "secret",
                AddressFrom = "monitor@example.org",
                AddressTo = new[] { "ops@example.org", "desk@example.org" }
            };
        }

        [Fact]
        public void CheckEmailParamsReturnsTheFirstRuleThatFails() {
            Assert.Equal(SMTPParamsError.ERR_NO, Valid().CheckEmailParams());

            SMTPParams p = Valid();
            p.ServerName = "";
            p.ServerPort = 0;
            // Name and port both fail, and the name is reported, so it is checked first.
            Assert.Equal(SMTPParamsError.ERR_SERVERNAME, p.CheckEmailParams());

            p = Valid();
            p.ServerPort = 0;
            p.CredentialPassword = "";
            Assert.Equal(SMTPParamsError.ERR_SERVERPORT, p.CheckEmailParams());

            p = Valid();
            p.CredentialUsername = "";
            Assert.Equal(SMTPParamsError.ERR_CREDIANTIALS, p.CheckEmailParams());
            p = Valid();
            p.CredentialPassword = "";
            p.AddressFrom = "";
            // Password and sender both fail here, and the credentials error wins over the sender.
            Assert.Equal(SMTPParamsError.ERR_CREDIANTIALS, p.CheckEmailParams());

            // Empty credentials pass when default credentials are used or SSL is off.
            p.UseDefaultCredential = true;
            p.AddressFrom = "monitor@example.org";
            // p still has the empty password from the case above.
            Assert.Equal(SMTPParamsError.ERR_NO, p.CheckEmailParams());
            p.UseDefaultCredential = false;
            p.EnableSSL = false;
            Assert.Equal(SMTPParamsError.ERR_NO, p.CheckEmailParams());

            p = Valid();
            p.AddressFrom = "";
            p.AddressTo = new string[0];
            Assert.Equal(SMTPParamsError.ERR_ADDRESSFROM, p.CheckEmailParams());

            p = Valid();
            p.AddressFrom = "Monitor <monitor@example.org>";
            p.AddressTo = new string[0];
            // A sender with a display name is rejected as wrong, and this is reported before the
            // empty recipient list.
            Assert.Equal(SMTPParamsError.ERR_ADDRESSFROM_WRONG, p.CheckEmailParams());

            p = Valid();
            p.AddressTo = new string[0];
            Assert.Equal(SMTPParamsError.ERR_ADDRESSTO, p.CheckEmailParams());

            p = Valid();
            p.AddressTo = new[] { "ops@example.org", "not an address", "desk@example.org" };
            // One bad entry among good ones fails the whole list.
            Assert.Equal(SMTPParamsError.ERR_ADDRESSTO_WRONG, p.CheckEmailParams());
        }

        [Fact]
        public void EqualComparesFieldByFieldAndRecipientsInOrder() {
            SMTPParams a = Valid();
            // Two separately built instances match, so Equal compares contents, not references.
            Assert.True(a.Equal(Valid()));

            SMTPParams b = Valid();
            b.AddressTo = new[] { "desk@example.org", "ops@example.org" };
            Assert.False(a.Equal(b));
        }
    }
}
