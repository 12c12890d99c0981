namespace ICSharpCode.SharpZipLib.Zip
{
	/// <summary>
	/// Defines a contract for providing data for a <see cref="ZipEntry"/> dynamically.
	/// </summary>
	public interface IDynamicDataSource
	{
		/// <summary>
		/// Retrieve an input stream for <see cref="ZipEntry">entry</see>.
		/// </summary>
		/// <param name="entry">The <see cref="ZipEntry"/>.</param>
		/// <param name="name">The name.</param>
		/// <returns>Returns an input <see cref="System.IO.Stream"/> for the <see cref="ZipEntry"/>.</returns>
		System.IO.Stream GetSource(ZipEntry entry, string name);
	}
}
