namespace ICSharpCode.SharpZipLib.Zip
{
	/// <summary>
	/// The possible ways of compressing and storing a file in an archive
	/// </summary>
	public enum CompressionMethod {
		/// <summary>
		/// Indicates a file is "stored" - no compression is applied, rather the raw bytes are stored.
		/// This is the fastest, but least efficient in terms of compression<br/>
		/// </summary>
		Stored = 0,

		/// <summary>
		/// Indicates the file has been deflated. compression method 8<br/>
		/// The standard method currently used by Zip archives created on PC systems.
		/// </summary>
		Deflated = 8,

		/// <summary>
		/// Deflate64 compression method 9
		/// </summary>
		Deflate64 = 9,

		/// <summary>
		/// A BZip2 compression method.  BZip2 achieves high compression ratios but which can slow processing time.
		/// </summary>
		BZip2 = 12,
		
		/// <summary>
		/// WinZip special for encrypted AES
		/// </summary>
		WinZipAES = 99
	}
}
