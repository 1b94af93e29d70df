using System.Text;
using System.Security.Cryptography;

namespace aliyServerApi.utils
{
    class AesUtil
    {
        static string encKey = "1234567890123456";
        //加密
        public static byte[] AesEncrypt(byte[] src)
        {
            var rijndaelManaged = new RijndaelManaged()
            {
                Key = Encoding.UTF8.GetBytes(encKey),
                Mode = CipherMode.ECB,
                Padding = PaddingMode.PKCS7,
            };
            var cryptoTransform = rijndaelManaged.CreateEncryptor();
            return cryptoTransform.TransformFinalBlock(src, 0, src.Length);
        }


        /// <summary>  
        /// 对进行AES加密后的byte[]数组进行解密。  
        /// </summary>  
        /// <param name="src">待解密的byte数组</param>  
        /// <returns></returns>  
        public static byte[] AesDecrypt(byte[] src)
        {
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
