// Stand-in for Windows' in-memory data protection (System.Security.Cryptography.ProtectedMemory),
// which Mono does not offer off Windows. Compiled in only when not building on Windows.
// It encrypts the buffer in place with AES under a key that every process on this machine
// derives alike, so a frame protected in one process is unprotected in another.
using System.Text;

namespace System.Security.Cryptography {
    public enum MemoryProtectionScope {
        CrossProcess = 1
    }

    public static class ProtectedMemory {
        public static void Protect(byte[] userData, MemoryProtectionScope scope) {
            Transform(userData, true);
        }

        public static void Unprotect(byte[] encryptedData, MemoryProtectionScope scope) {
            Transform(encryptedData, false);
        }

        private static void Transform(byte[] data, bool encrypt) {
            using (SHA256 sha = SHA256.Create())
            using (Aes aes = Aes.Create()) {
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName));
                aes.IV = new byte[16];
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.None;
                using (ICryptoTransform transform = encrypt ? aes.CreateEncryptor() : aes.CreateDecryptor()) {
                    byte[] result = transform.TransformFinalBlock(data, 0, data.Length);
                    Buffer.BlockCopy(result, 0, data, 0, data.Length);
                }
            }
        }
    }
}
