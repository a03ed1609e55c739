/*
 * Wraps a file on disk chosen as a request attachment. It reports whether the file exists, offers
 * a preview image, and turns the content into base64 for upload. Photos are decoded with Android's
 * BitmapFactory and scaled so neither side exceeds 700 pixels. They are then re-encoded as JPEG at
 * quality 100 before base64. Other types are encoded from their raw bytes. Any exception while
 * encoding is shown through InfoBox and yields an empty string.
 */
using System;
using System.IO;
using System.Text;
using Xamarin.Forms;
using Android.Graphics;
using DortaTec.Services;

namespace DortaTec.ViewModels
{
    public class Attachment
    {
        /// <summary>
        /// Source and Data are set only when the file exists at construction. Otherwise Source
        /// stays null and both IsVisible and HasFileInfo report false. Data holds the bare file
        /// name without its directory.
        /// </summary>
        public Attachment(string filename, AttachmentType type)
        {
            Type = type;
            if (File.Exists(filename))
            {
                Source = new FileInfo(filename);
                this.Data = System.IO.Path.GetFileName(Source.FullName);
            }
        }

        public AttachmentType Type { get; set; } = AttachmentType.Undefined;
        public object Data { get; set; }

        public FileInfo Source { get; set; }
        /// <summary>
        /// Tests only that a file was found at construction. HasFileInfo also rechecks existence,
        /// so it turns false if the file is deleted afterwards.
        /// </summary>
        public bool IsVisible { get => Source != null; }
        public bool HasFileInfo 
        {
            get
            {
                if(Source != null && Source.Exists)
                {
                    return true;
                }
                return false;
            }
        }

        public string GetBase64String()
        {
            try
            {
                string retval = string.Empty;

                if (Source.Exists)
                {
                    if(Type == AttachmentType.Photo)
                    {
                        retval = Base64Encode(ResizeBitmapInMemory());
                    }
                    else
                    {
                        retval = Convert.ToBase64String(File.ReadAllBytes(Source.FullName));
                    }
                }

                return retval;
            }
            catch (Exception ex)
            {
                InfoBox.DefaultBox.ShowMessage(ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Only existing photos get a file-based preview. Every other case returns the empty string
        /// through ImageSource's implicit conversion from string.
        /// </summary>
        public ImageSource Preview
        {
            get
            {
                if (Source != null && Source.Exists)
                {
                    switch (Type)
                    {
                        case AttachmentType.Photo:
                            return ImageSource.FromFile(Source.FullName);
                        case AttachmentType.Video:
                            return string.Empty;
                        default:
                            return string.Empty;
                    }
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Shrinks width first, then height, keeping the aspect ratio, with fractions truncated by
        /// the int cast. For example, 1000x2000 becomes 700x1400 after the first step and 350x700
        /// after the second. Images already within 700 on both sides are left unchanged.
        /// </summary>
        static void CalculateInSampleSize(ref int width, ref int height)
        {
            int newSize = 700;
            if (width > newSize)
            {
                float sizeFactor = (float)newSize / (float)width;
                height = (int)((float)height * sizeFactor);
                width = newSize;
            }
            if (height > newSize)
            {
                float sizeFactor = (float)newSize / (float)height;
                width = (int)((float)width * sizeFactor);
                height = newSize;
            }
        }

        /// <summary>
        /// Decodes the whole file into memory, scales it to the size from CalculateInSampleSize and
        /// compresses the result as JPEG. It returns an empty array when the file no longer exists.
        /// </summary>
        private byte[] ResizeBitmapInMemory()
        {
            byte[] bitmapData = new byte[0];


            if (Source.Exists)
            {
                var imageFilePath = Source.FullName;

                Bitmap bitmap = BitmapFactory.DecodeFile(imageFilePath);
                
                int width = bitmap.Width;
                int height = bitmap.Height;
                CalculateInSampleSize(ref width, ref height);

                Bitmap resized = Bitmap.CreateScaledBitmap(bitmap, width, height, true);

                using (MemoryStream stream = new MemoryStream())
                {

                    resized.Compress(Bitmap.CompressFormat.Jpeg, 100, stream);
                    bitmapData = stream.ToArray();

                }

                // Both bitmaps are recycled and disposed so their native pixel memory is released
                // at once rather than at garbage collection.
                bitmap.Recycle();
                bitmap.Dispose();
                resized.Recycle();
                resized.Dispose();
                return bitmapData;
            }
            else
            {
                return new byte[0];
            }
        }

        public static string Base64Encode(byte[] bytes)
        {
            return Convert.ToBase64String(bytes);
        }

        /// <summary>
        /// Returns lowercase hex of the decoded bytes, not text. For example, "AQI=" decodes to
        /// bytes 01 02 and comes back as "0102".
        /// </summary>
        public static string Base64Decode(string base64EncodedData)
        {
            var byteArray = Convert.FromBase64String(base64EncodedData);
            return ByteArrayToString(byteArray);

        }

        /// <summary>
        /// Each byte becomes exactly two lowercase hex digits, so the builder is sized at twice the
        /// byte count; for example, 255 becomes "ff".
        /// </summary>
        public static string ByteArrayToString(byte[] bytes)
        {
            StringBuilder hex = new StringBuilder(bytes.Length * 2);
            foreach (byte b in bytes)
                hex.AppendFormat("{0:x2}", b);
            return hex.ToString();
        }
    }
}
