/*
 * Reads a byte array from front to back with one cursor, and each read moves the cursor past what
 * it consumed.
 */
using System;
using System.Text;

namespace BootpServer.Models
{
	public class TftpPacketReader : IDisposable
	{
		private readonly byte[] _data;
		private int _pos;

		public TftpPacketReader(byte[] data)
		{
			_data = data;
			_pos = 0;
		}

		public void Dispose()
		{
		}

		public bool EndOfStream()
		{
			return _pos >= _data.Length;
		}

		public ushort ReadUInt16()
		{
			// The high byte comes first, so the bytes 0x01 0x02 read as 258.
			ushort ret = (ushort)(_data[_pos] << 8);
			_pos++;
			ret |= _data[_pos];
			_pos++;
			return ret;
		}

		public string ReadString()
		{
			int end = _pos;

			for (; (end < _data.Length) && (_data[end] != 0); end++)
				;

			end = end - _pos;
			var str = System.Text.Encoding.ASCII.GetString(_data, _pos, end);
			// The +1 steps over the terminating zero byte.
			_pos += end + 1;

			return str;
		}

		public byte[] ReadToEnd()
		{
			int cnt = (_data.Length - _pos);
			var buf = new byte[cnt];
			Array.Copy(_data, _pos, buf, 0, cnt);

			return buf;
		}
	}
}
