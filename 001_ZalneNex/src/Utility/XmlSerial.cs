/*
 * Static wrappers around XmlSerializer that turn an object of a given Type into XML text or bytes
 * and back. The serializing methods write into a MemoryStream, rewind it and read it out. The
 * bytes from SerializerBinary feed DeserializeBinary, and the string from Serializer feeds
 * Deserialize(Type, string). Failures are handled differently: the string reader returns null
 * silently, DeserializeBinary and both serializers log through PublicFunc.ShowLog, and the Stream
 * overload lets exceptions propagate.
 */
using System;
using System.Xml.Serialization;
using System.IO;
using System.Reflection;

namespace ZalneNex.Utility
{
    /// <summary>
    /// XML序列化类，类的作用是实现把对像存入XML，及反序列化的类
    /// </summary>
    public class XmlSerial
    {
        #region public static object Deserialize(Type type, string xml) 反序列化：将xml字符串转换为对象
        /// <summary>   
        /// 将xml字符串转换为对象，失败时返回null
        /// </summary>   
        /// <returns></returns> 
        public static object Deserialize(Type type, string xml)   
        { 
            // Every exception becomes a null result, including a null xml string or XML that does
            // not match the type; building the XmlSerializer inside the try also covers a type it
            // cannot handle.
            try
            {   
                //using自动关闭并释放占用的所有资源，包括该类对象将N个文件流包裹，防止资源泄漏
                using (StringReader sr = new StringReader(xml))
                {  
                    XmlSerializer xmldes = new XmlSerializer(type);    
                    return xmldes.Deserialize(sr);    
                }   
            }   
            catch (Exception)   
            {    
                return null;    
            }  
        }
        #endregion

        #region public static object DeserializeBinary(Type type, byte[] data) 反序列化：将xml转换为对象
        /// <summary>
        /// 将以字节数组形式存储的xml转换为对象
        /// </summary>
        /// <param name="type"></param>
        /// <param name="data">以字节数组形式存储的xml</param>
        /// <returns></returns>
        public static object DeserializeBinary(Type type, byte[] data)
        { 
          // The MemoryStream and XmlSerializer are built before the try, so a null data array or
          // an unsupported type throws to the caller rather than being logged.
          MemoryStream ms = new MemoryStream(data);
          XmlSerializer xmldes = new XmlSerializer(type);
          object o = null;  

          try    
          {   
              o = xmldes.Deserialize(ms);    
          }   
          catch (Exception exDp)  
          { 
              PublicFunc.ShowLog(exDp, MethodBase.GetCurrentMethod());
          }   
          ms.Close();  
          ms.Dispose();   

          return o; 
        } 
        #endregion

        #region public static object Deserialize(Type type, Stream stream) 将以流中的值转换为类
        /// <summary>   
        /// 将以流中的值转换为类
        /// </summary>  
        /// <returns></returns>  
        public static object Deserialize(Type type, Stream stream)  
        {   
            // Reads from the stream's current position and leaves the stream open; the caller owns
            // and disposes it.
            XmlSerializer xmldes = new XmlSerializer(type);   
            return xmldes.Deserialize(stream);  
        } 
        #endregion

        #region public static string Serializer(Type type, object obj)  将对象序列化为XML形式存储的字符串
        /// <summary>  
        /// 将对象序列化为XML形式存储的字符串
        /// </summary>   
        /// <param name="obj">要序列化的对象.</param>   
        /// <returns>返回序列化成XML的字符串</returns> 
        public static string Serializer(Type type, object obj) 
        { 
            MemoryStream Stream = new MemoryStream();
            XmlSerializer xml = new XmlSerializer(type); 
            try 
            { 
                //序列化对象  
                xml.Serialize(Stream, obj); 
            } 
            catch (Exception exSr) 
            {   
                PublicFunc.ShowLog(exSr, MethodBase.GetCurrentMethod());
                // A failed Serialize leaves partial XML, or nothing, so null is returned.
                return null;
            }   

            // Serialize leaves the position at the end; without rewinding, ReadToEnd would return
            // an empty string.
            Stream.Position = 0;   
            StreamReader sr = new StreamReader(Stream);   
            string str = sr.ReadToEnd();     

            sr.Dispose();   
            Stream.Dispose();   

            return str;  
        } 
        #endregion


        #region public static byte[] SerializerBinary(Type type, object obj) 将对象序列化为字符数组
        /// <summary>   
        /// 将对象序列化为字符数组
        /// </summary>   
        /// <param name="obj">要序列化的对象.</param>   
        /// <returns>返回序列化成XML的字节数组</returns> 
        public static byte[] SerializerBinary(Type type, object obj) 
        { 
            // Same steps as Serializer, but the raw bytes are returned, so no text decoding takes
            // place.
            MemoryStream Stream = new MemoryStream();
            XmlSerializer xml = new XmlSerializer(type); 
            try 
            { 
                //序列化对象  
                xml.Serialize(Stream, obj); 
            } 
            catch (Exception exSb) 
            {
                PublicFunc.ShowLog(exSb, MethodBase.GetCurrentMethod());
                // A failed serialize leaves a partial or empty stream, so null is returned.
                return null;
            }   

            Stream.Position = 0;
            // Stream.Length is the number of bytes written, so one Read after rewinding copies the
            // whole XML document.
            byte[] data = new byte[Stream.Length];
            Stream.Read(data, 0, data.Length); 
            Stream.Dispose();

            return data; 
        } 
        #endregion
    }
}
