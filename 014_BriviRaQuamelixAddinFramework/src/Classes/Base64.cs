/*
 * Converts between byte arrays, images and Base64 text. The byte-array pair streams data block by
 * block through the cryptography ToBase64Transform and FromBase64Transform. The image methods
 * choose a save format, encode the saved bytes with Convert.ToBase64String, and decode by loading
 * an Image from a MemoryStream. The overload without a format first matches RawFormat's GUID, then
 * compares MIME types through the GetMimeType extensions, and uses PNG if neither matches.
 */
using System;
namespace BriviRa.Quamelix.AddinFramework.Classes {
	using System.Drawing;

	public static class Base64 {

		public static string ToBase64String(byte[] data) {
			var sbuilder = new System.Text.StringBuilder();
			using (var swriter = new System.IO.StringWriter(sbuilder)) {
				using (var toBase = new System.Security.Cryptography.ToBase64Transform()) {
					// ToBase64Transform takes 3-byte input blocks and emits 4 characters each; for
					// 7 bytes the loop runs at offsets 0 and 3, and the final single byte becomes
					// four characters ending in "==", giving 12 in all.
					var outputBytes = new byte[toBase.OutputBlockSize];
					int offset = 0;
					var inputBlockSize = toBase.InputBlockSize;
					// The strict greater-than always leaves 1 to 3 bytes, or none for empty input,
					// for TransformFinalBlock, which adds any '=' padding; 6 bytes give one loop
					// block and a final 3-byte block with no padding.
					while (data.Length - offset > inputBlockSize) {
						toBase.TransformBlock(data, offset, inputBlockSize, outputBytes, 0);
						offset += inputBlockSize;
						swriter.Write(System.Text.Encoding.UTF8.GetString(outputBytes));
					}
					outputBytes = toBase.TransformFinalBlock(data, offset, data.Length - offset);
					swriter.Write(System.Text.Encoding.UTF8.GetString(outputBytes));
					toBase.Clear();
				}
				swriter.Close();
			}
			return sbuilder.ToString();
		}

		public static string ToBase64String(Image image) {
			// A null image yields an empty string here, whereas the two-argument overload returns
			// null.
			if (image == null) return string.Empty;
			//Auto-detect the image format
			var imageFormatID = image.RawFormat.Guid;
			System.Drawing.Imaging.ImageFormat imageFormat = null;
			if (System.Drawing.Imaging.ImageFormat.Bmp.Guid == imageFormatID || System.Drawing.Imaging.ImageFormat.MemoryBmp.Guid == imageFormatID) imageFormat = System.Drawing.Imaging.ImageFormat.Bmp;
			else if (System.Drawing.Imaging.ImageFormat.Emf.Guid == imageFormatID) imageFormat = System.Drawing.Imaging.ImageFormat.Emf;
			else if (System.Drawing.Imaging.ImageFormat.Exif.Guid == imageFormatID) imageFormat = System.Drawing.Imaging.ImageFormat.Exif;
			else if (System.Drawing.Imaging.ImageFormat.Gif.Guid == imageFormatID) imageFormat = System.Drawing.Imaging.ImageFormat.Gif;
			else if (System.Drawing.Imaging.ImageFormat.Icon.Guid == imageFormatID) imageFormat = System.Drawing.Imaging.ImageFormat.Icon;
			else if (System.Drawing.Imaging.ImageFormat.Jpeg.Guid == imageFormatID) imageFormat = System.Drawing.Imaging.ImageFormat.Jpeg;
			else if (System.Drawing.Imaging.ImageFormat.Png.Guid == imageFormatID) imageFormat = System.Drawing.Imaging.ImageFormat.Png;
			else if (System.Drawing.Imaging.ImageFormat.Tiff.Guid == imageFormatID) imageFormat = System.Drawing.Imaging.ImageFormat.Tiff;
			else if (System.Drawing.Imaging.ImageFormat.Wmf.Guid == imageFormatID) imageFormat = System.Drawing.Imaging.ImageFormat.Wmf;

			// Runs only when RawFormat's GUID matched none of the listed formats. It compares MIME
			// types instead, and again saves MemoryBmp images as Bmp.
			if (imageFormat == null) {
				var imageMimeType = image.GetMimeType();
				if (System.Drawing.Imaging.ImageFormat.Bmp.GetMimeType() == imageMimeType ||
					System.Drawing.Imaging.ImageFormat.MemoryBmp.GetMimeType() == imageMimeType) imageFormat = System.Drawing.Imaging.ImageFormat.Bmp;
				else if (System.Drawing.Imaging.ImageFormat.Emf.GetMimeType() == imageMimeType) imageFormat = System.Drawing.Imaging.ImageFormat.Emf;
				else if (System.Drawing.Imaging.ImageFormat.Exif.GetMimeType() == imageMimeType) imageFormat = System.Drawing.Imaging.ImageFormat.Exif;
				else if (System.Drawing.Imaging.ImageFormat.Gif.GetMimeType() == imageMimeType) imageFormat = System.Drawing.Imaging.ImageFormat.Gif;
				else if (System.Drawing.Imaging.ImageFormat.Icon.GetMimeType() == imageMimeType) imageFormat = System.Drawing.Imaging.ImageFormat.Icon;
				else if (System.Drawing.Imaging.ImageFormat.Jpeg.GetMimeType() == imageMimeType) imageFormat = System.Drawing.Imaging.ImageFormat.Jpeg;
				else if (System.Drawing.Imaging.ImageFormat.Png.GetMimeType() == imageMimeType) imageFormat = System.Drawing.Imaging.ImageFormat.Png;
				else if (System.Drawing.Imaging.ImageFormat.Tiff.GetMimeType() == imageMimeType) imageFormat = System.Drawing.Imaging.ImageFormat.Tiff;
				else if (System.Drawing.Imaging.ImageFormat.Wmf.GetMimeType() == imageMimeType) imageFormat = System.Drawing.Imaging.ImageFormat.Wmf;
			}
			//Handle unknown image formats
			if (imageFormat == null) imageFormat = System.Drawing.Imaging.ImageFormat.Png;
			//Return the generated base64 string for the image
			return ToBase64String(image, imageFormat);
		}

		public static string ToBase64String(Image image, System.Drawing.Imaging.ImageFormat format) {
			if (image == null) return null;
			using (var imageStream = new System.IO.MemoryStream()) {
				// Saves in the chosen format, so the Base64 text holds that format's encoded file
				// bytes rather than raw pixels.
				image.Save(imageStream, format);
				var imageBytes = imageStream.ToArray();
				return Convert.ToBase64String(imageBytes);
			}
		}

		public static byte[] FromBase64String(string s) {
			byte[] outbytes;
			using (var outputStream = new System.IO.MemoryStream()) {
				var enctext = System.Text.Encoding.UTF8.GetBytes(s);
				// IgnoreWhiteSpaces makes the transform skip whitespace, such as line breaks,
				// inside the text.
				using (var base64 = new System.Security.Cryptography.FromBase64Transform(System.Security.Cryptography.FromBase64TransformMode.IgnoreWhiteSpaces)) {
					var outbuffer = new byte[base64.OutputBlockSize];
					int offset = 0;
					// Feeds four characters at a time. Input of four characters or fewer skips the
					// loop and goes whole through TransformFinalBlock; for eight characters, one
					// group is decoded in the loop and the last four in the final block.
					while (enctext.Length - offset > 4) {
						int bytesdecoded = base64.TransformBlock(enctext, offset, 4, outbuffer, 0);
						offset += 4;
						outputStream.Write(outbuffer, 0, bytesdecoded);
					}
					outbuffer = base64.TransformFinalBlock(enctext, offset, enctext.Length - offset);
					outputStream.Write(outbuffer, 0, outbuffer.Length);
					base64.Clear();
				}
				outputStream.Position = 0;
				outbytes = outputStream.ToArray();
				outputStream.Close();
			}
			return outbytes;
		}

		public static Image Base64ToImage(string base64String) {
			// Null or empty text gives a null image rather than reaching the decoder.
			if (String.IsNullOrEmpty(base64String)) return null;
			// Convert Base64 String to byte[]
			var imageBytes = Convert.FromBase64String(base64String);
			Image image;
			// The image keeps reading from this stream, so it must stay open for the image's lifetime
			var ms = new System.IO.MemoryStream(imageBytes, 0, imageBytes.Length);
			// Convert byte[] to Image
			image = Image.FromStream(ms, true);
			return image;
		}
	}
}
