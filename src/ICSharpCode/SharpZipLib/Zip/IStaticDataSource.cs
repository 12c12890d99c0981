namespace ICSharpCode.SharpZipLib.Zip
{
	/// <summary>
	/// Represents a source of data that can be evaluated multiple times.
	/// </summary>
	public interface IStaticDataSource
	{
		/// <summary>
		/// Get the source of data.
		/// </summary>
		/// <returns>Returns a <see cref="System.IO.Stream"/> providing data.</returns>
		System.IO.Stream GetSource();
	}
}
