namespace ICSharpCode.SharpZipLib.Zip
{
	/// <summary>
	/// Determines whether Zip64 extensions are used when creating Zip files.
	/// </summary>
	/// <remarks>
	/// Older archivers may not understand Zip64 extensions.
	/// If backwards compatiblility is an issue be careful when using <see cref="UseZip64.On"/>.
	/// Using <see cref="UseZip64.Off"/> has the effect of preventing the creation of Zip64 archives and 
	/// is panic safe though if Zip64 formats are required an exception is thrown.
	/// </remarks>
	public enum UseZip64 
	{
		/// <summary>
		/// Zip64 extensions will not be used even if required.
		/// </summary>
		Off,

		/// <summary>
		/// Zip64 extensions will always be used.
		/// </summary>
		On,

		/// <summary>
		/// Zip64 extensions will be used when required.
		/// </summary>
		Dynamic		
	}
}
