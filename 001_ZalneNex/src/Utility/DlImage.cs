using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.IO;
using System.Reflection;

namespace ZalneNex.Utility {
	public class DlImage {

		/// <summary> 
		/// 将byte[]类型转换成Image类型 
		/// </summary> 
		/// <param name="data">byte[]类型的数据</param> 
		/// <returns>Image类型的数据</returns> 
		public static Image ByteToImage(byte[] data) {
			if (data == null) {
				return null;
			}

			try {
				MemoryStream ms = new MemoryStream(data);
				// GDI+ may need the source stream for the image's lifetime, so it is left open.
				return Image.FromStream(ms);
			} catch (Exception exception) {
				PublicFunc.ShowLog(exception, MethodInfo.GetCurrentMethod());
			}
			return null;
		}

		/// <summary> 
		/// 将Image类型转换成byte[]类型 
		/// </summary> 
		/// <param name="img">Image类型的数据</param> 
		/// <returns> byte[]类型的数据</returns> 
		public static byte[] ImageToByte(Image img) {
			if (img == null) {
				return null;
			}

			try {
				MemoryStream ms = new MemoryStream();
				// Always saves as JPEG, so transparency and lossless quality are lost.
				img.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);//Format is Jpeg,Gif,Icon,MemoryBmp,Png, Tiff, Wmf,Emf,Bmp,Exif,
				byte[] data = ms.ToArray();
				ms.Close();
				return data;
			} catch (Exception exc) {
				PublicFunc.ShowLog(exc, MethodInfo.GetCurrentMethod());
			}
			return null;
		}

		/// <summary>
		/// Writes a new JPEG-named file to the temp folder named by the current ticks and returns
		/// its path; the caller owns deleting it. Unlike ByteToImage, bad or null input throws.
		/// </summary>
		public static string GetImgFile(byte[] byData) {
			//存储的临时文件名
			string file = Path.GetTempPath() + DateTime.Now.Ticks.ToString() + ".jpg";

			MemoryStream imgb = new MemoryStream(byData);
			Image img = Image.FromStream(imgb);
			img.Save(file);
			img.Dispose();

			imgb.Close();
			return file;
		}
	}
}
