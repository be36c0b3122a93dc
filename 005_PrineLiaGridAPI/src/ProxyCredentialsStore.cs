/*
 * Keeps one set of proxy user id, password and realm, stored as three lines of text in a
 * DES-encrypted file under the system directory. The single instance is built on first access to
 * Instance, which reads the file at once. Save rewrites the file and then updates the cached
 * values that the properties return. Both directions derive key and IV from the GetKey string, so
 * the file only reads back while that string stays the same.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using BrameVan.Portable.GlobalData;

namespace PrineLia.GridAPI
{
    public class ProxyCredentialsStore
    {
        private string filePath;
        /// <summary>
        /// Created lazily by Instance and holds the only cached copy of the credentials.
        /// </summary>
        private static ProxyCredentialsStore instance;

        private string userId;
        private string password;
        private string realm;

        private string pwdMsg = String.Empty;
        
        private ProxyCredentialsStore()
        {
            filePath = AppData.SystemDirectory + "FXI_SS.obj";
            // The key must be set before Load runs, because Load uses it for decryption.
            pwdMsg = GetKey();

            Load();
        }

        #region Properties

        public static ProxyCredentialsStore Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ProxyCredentialsStore();
                }

                return instance;
            }
        }
        
        public string UserId
        {
            get
            {
                return userId;
            }
        }

        public string Password
        {
            get
            {
                return password;
            }
        }

        public string Realm
        {
            get
            {
                return realm;
            }
        }

        #endregion

        public void Save(string UserIdText, string PasswordText, string RealmText)
        {
            try
            {

                // FileMode.Create truncates any existing file, so each save replaces all three
                // values.
                FileStream fStream = new FileStream(filePath, FileMode.Create, FileAccess.Write);
                
                DESCryptoServiceProvider cryptic = new DESCryptoServiceProvider();

                // Key and IV both come from the ASCII bytes of the GetKey string, matching what
                // Load uses.
                cryptic.Key = System.Text.Encoding.ASCII.GetBytes(pwdMsg);
                cryptic.IV = System.Text.Encoding.ASCII.GetBytes(pwdMsg);

                ICryptoTransform encryptor = cryptic.CreateEncryptor();
                CryptoStream cStream = new CryptoStream(fStream, encryptor, CryptoStreamMode.Write);
                StreamWriter streamWriter = new StreamWriter(cStream);

                streamWriter.WriteLine(UserIdText);
                streamWriter.WriteLine(PasswordText);
                streamWriter.WriteLine(RealmText);

                // Closing the writer first flushes the last encrypted block into the file, and the
                // cached fields change only after the write finishes.
                streamWriter.Close();
                cStream.Close();
                fStream.Close();

                // If any step above throws, control skips these assignments and the previous
                // values stay cached.
                userId = UserIdText;
                password = PasswordText;
                realm = RealmText;
            }
            catch
            { }
        }

        private string GetKey()
        {
            return "?@Z?B?>x";
        }

        private void Load()
        {
            try
            {
                DESCryptoServiceProvider cryptic = new DESCryptoServiceProvider();

                cryptic.Key = System.Text.Encoding.ASCII.GetBytes(pwdMsg);
                cryptic.IV = System.Text.Encoding.ASCII.GetBytes(pwdMsg);

                // Read the file
                byte[] fileContents;
                using (FileStream file = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    fileContents = new byte[file.Length];
                    // The loop keeps reading until the whole file is in memory, and a zero-byte
                    // read ends it early.
                    int bytesRemaining = (int)file.Length;
                    int fileIndex = 0;
                    while (bytesRemaining > 0)
                    {
                        int bytesRead = file.Read(fileContents, fileIndex, bytesRemaining);
                        if (bytesRead == 0)
                            break;
                        fileIndex += bytesRead;
                        bytesRemaining -= bytesRead;
                    }
                }

                ICryptoTransform decryptor = cryptic.CreateDecryptor();
                // Decrypt this information through a memory stream
                using (MemoryStream decryptionStream = new MemoryStream(fileContents, false))
                // To decrypt the info, put it thru the CryptoStream.Read methodology
                using (CryptoStream cStream = new CryptoStream(decryptionStream, decryptor, CryptoStreamMode.Read))
                using (StreamReader streamReader = new StreamReader(cStream))
                {
                    
                    // Lines come back in the order Save wrote them, and a missing line reads as
                    // null.
                    userId = streamReader.ReadLine();
                    password = streamReader.ReadLine();
                    realm = streamReader.ReadLine();

                    streamReader.Close();
                    cStream.Close();
                    decryptionStream.Close();
                }
            }
            catch
            {
                // A missing or undecryptable file leaves all three values empty rather than null.
                userId = String.Empty;
                password = String.Empty;
                realm = String.Empty;
            }
        }

    }
}
