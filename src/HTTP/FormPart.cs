/*
 * Presents one multipart form-data section as a single readable sequence: an ASCII header built
 * from the boundary, content type and field name, then the bytes of a wrapped stream. One position
 * counter runs across both parts, so repeated Read calls continue where the last one stopped.
 */
using System;
using System.IO;
using System.Text;

namespace HTTP
{
	public class FormPart
	{
		private byte[] header;
		private Stream contents;
		private int position;

		public FormPart( string fieldName, string mimeType, string boundary, Stream contents, string fileName = null )
		{
			string fileNamePart = string.Empty;
			if( fileName != null )
				fileNamePart = "; filename=\"" + fileName + "\"";
			
			this.header = Encoding.ASCII.GetBytes( "\r\n--" + boundary + "\r\nContent-Type: " + mimeType + "\r\nContent-disposition: form-data; name=\"" + fieldName + "\"" + fileNamePart + "\r\n\r\n" );
			this.contents = contents;
		}

		public long Length
		{
			get{ return this.header.Length + this.contents.Length; }
		}

		public int Read( byte[] buffer, int offset, int size )
		{
			int read = 0;

			if( position < this.header.Length )
			{
				// Copies as much header as fits. For example, with a 60-byte header, position 50
				// and size 20, ten header bytes are copied and the stream is asked for the other
				// ten.
				int headerRead = this.header.Length - position > size ? size : this.header.Length - position;

				Array.Copy( this.header, position, buffer, offset, headerRead );

				read += headerRead;
				position += headerRead;
			}

			if( read >= size )
				return read;
			
			int contentsRead = this.contents.Read( buffer, read + offset, size - read );
			read += contentsRead;
			position += contentsRead;
			
			return read;
		}

		public void Dispose()
		{
			this.header = null;
			this.contents.Close();
		}
	}
}
