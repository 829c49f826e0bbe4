/*
 * Builds a random 20-character id from uppercase letters and digits, drawn from the system's
 * cryptographic random generator.
 */
namespace Scripts.Common.Helpers
{
	using System.Linq;
	using System.Security.Cryptography;

	public class LocalRandomUdidCreator : IUdidCreator
	{
		private const int UdidLength = 20;
		private const string Chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";

		private static readonly RandomNumberGenerator SysRandom = RandomNumberGenerator.Create();

		public string CreateUdid()
		{
			var stringChars = Enumerable.Repeat(Chars, UdidLength).Select(s => s[NextIndex(Chars.Length)]);
			return new string(stringChars.ToArray());
		}

		private static int NextIndex(int max)
		{
			var buffer = new byte[1];
			// Rejection sampling keeps every character equally likely. With 36 characters the
			// limit is 252, so bytes 252..255 are drawn again and the remaining 252 values split 7
			// per character.
			int limit = 256 - 256 % max;
			do
			{
				SysRandom.GetBytes(buffer);
			}
			while (buffer[0] >= limit);
			return buffer[0] % max;
		}
	}
}
