namespace Utils
{
	/// <summary>
	/// The text transform of save files and AI recordings. The same call writes and reads.
	/// </summary>
	public static class Wolfenstein3D
	{
		private const string Key = "Blazkowicz";

		/// <summary>
		/// XORs each character with the cycled key, so calling it twice gives back the input.
		/// The key characters are below 0x80, so only the low seven bits change and no character
		/// becomes a surrogate or leaves one.
		/// </summary>
		public static string Blazkowicz(string text)
		{
			char[] chars = text.ToCharArray();
			for (int i = 0; i < chars.Length; i++)
			{
				chars[i] = (char) (chars[i] ^ Key[i % Key.Length]);
			}

			return new string(chars);
		}
	}
}
