/*
 * Saves and loads ModelConfigInfo as conf.dat in the process's current directory. SaveConfig
 * writes seven length-prefixed UTF-8 strings and passes the bytes through AesUtil.AesEncrypt.
 * ReadConfig decrypts the file and reads the strings back in the same order.
 */
using aliyServerApi.model;
using System;
using System.IO;
using System.Text;

namespace aliyServerApi.utils
{
    class BufferCacheUtil
    {
        private static string GetCacheFilePath()
        {
            // Uses the current working directory rather than the executable's folder, so launching
            // from elsewhere reads and writes a different file.
            string path = Directory.GetCurrentDirectory();
            return path + @"\conf.dat";
        }
        public static void SaveConfig(Object obj)
        {
            ModelConfigInfo info = obj as ModelConfigInfo;
            if (info == null)
                return;

            MemoryStream memStream = new MemoryStream();//新建内存流的实例    
            BinaryWriter binWriter = new BinaryWriter(memStream, Encoding.UTF8);

            // Write(string) rejects null, hence the ?? "". This field order is the file format:
            // ReadConfig reads the seven strings in the same order, so adding or moving one means
            // changing both methods.
            binWriter.Write(info.AccessKey ?? "");
            binWriter.Write(info.AccessSecret ?? "");
            binWriter.Write(info.RegionId ?? "");
            binWriter.Write(info.Uid ?? "");
            binWriter.Write(info.Domain ?? "");
            binWriter.Write(info.ProductKey ?? "");
            binWriter.Write(info.DeviceName ?? "");
            binWriter.Flush();

            byte[] inArr = memStream.ToArray();
            byte[] aesArr = AesUtil.AesEncrypt(inArr);
            // FileMode.Create replaces any earlier file.
            using (FileStream fsWrite = new FileStream(GetCacheFilePath(), FileMode.Create))
            {

                fsWrite.Write(aesArr, 0, aesArr.Length);
            }

        }

        public static ModelConfigInfo ReadConfig()
        {
            // Any failure returns null instead of throwing, for example a missing file, data
            // protected for another user, or a truncated string.
            try
            {
                ModelConfigInfo modelObj=null;
                using (FileStream fsRead = new FileStream(GetCacheFilePath(), FileMode.Open))
                {
                    int fsLen = (int)fsRead.Length;
                    byte[] inArr = new byte[fsLen];
                    fsRead.Read(inArr, 0, inArr.Length);

                    if (inArr == null)
                        return modelObj;
                    byte[] decArr = AesUtil.AesDecrypt(inArr);
                    MemoryStream memStream = new MemoryStream(decArr);

                    memStream.Position = 0;
                    BinaryReader binReader = new BinaryReader(memStream, Encoding.UTF8);

                    modelObj = new ModelConfigInfo();
                    modelObj.AccessKey = binReader.ReadString();
                    modelObj.AccessSecret = binReader.ReadString();
                    modelObj.RegionId = binReader.ReadString();
                    modelObj.Uid = binReader.ReadString();
                    modelObj.Domain = binReader.ReadString();
                    modelObj.ProductKey = binReader.ReadString();
                    modelObj.DeviceName = binReader.ReadString();

                    memStream.Close();
                }
                return modelObj;
            }
            catch (Exception)
            {
                return null;
            }

        }
    }
}
