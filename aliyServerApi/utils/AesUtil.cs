/*
 * Encrypts settings bytes with AES in ECB mode with PKCS7 padding under the fixed encKey, then
 * wraps the output in the current Windows user's DPAPI protection. AesDecrypt undoes both layers.
 */
using System.Text;
using System.Security.Cryptography;

namespace aliyServerApi.utils
{
    class AesUtil
    {
        /// <summary>
        /// The UTF-8 bytes of this string are the AES key in both methods. Changing it leaves every
        /// earlier conf.dat undecryptable, and ReadConfig then returns null.
        /// </summary>
        static string encKey = "1234567890123456";
        //加密, 结果再用当前用户的DPAPI保护, 解开它不只靠程序里的encKey
        public static byte[] AesEncrypt(byte[] src)
        {
            var rijndaelManaged = new RijndaelManaged()
            {
                Key = Encoding.UTF8.GetBytes(encKey),
                Mode = CipherMode.ECB,
                Padding = PaddingMode.PKCS7,
            };
            var cryptoTransform = rijndaelManaged.CreateEncryptor();
            return ProtectedData.Protect(cryptoTransform.TransformFinalBlock(src, 0, src.Length), null, DataProtectionScope.CurrentUser);
        }


        /// <summary>  
        /// 对进行AES加密后的byte[]数组进行解密。  
        /// </summary>  
        /// <param name="src">待解密的byte数组</param>  
        /// <returns></returns>  
        public static byte[] AesDecrypt(byte[] src)
        {
            // On a CryptographicException, src keeps its value and the AES step runs on it
            // directly. A failure in the AES step is thrown to the caller.
            try
            {
                src = ProtectedData.Unprotect(src, null, DataProtectionScope.CurrentUser);
            }
            catch (CryptographicException)
            {
                // 旧版本保存的数组只有AES一层, 照旧解密
            }
            var rijndaelManaged = new RijndaelManaged()
            {
                Key = Encoding.UTF8.GetBytes(encKey),
                Mode = CipherMode.ECB,
                Padding = PaddingMode.PKCS7,
            };
            var cryptoTransform = rijndaelManaged.CreateDecryptor();
            return cryptoTransform.TransformFinalBlock(src, 0, src.Length);
        }
    }
}
