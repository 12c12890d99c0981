namespace ICSharpCode.SharpZipLib.Zip
{
	/// <summary>
	/// A null result is expected for tags it does not handle, so callers must check; only count
	/// bytes from offset belong to this tag.
	/// </summary>
	internal interface ITaggedDataFactory
	{
		/// <summary>
		/// Create an instance of a <see cref="ITaggedData">tagged data</see> value.
		/// </summary>
		/// <param name="tag">The tag used to identify the data.</param>
		/// <param name="data">The data.</param>
		/// <param name="offset">The offset into data.</param>
		/// <param name="count">Thenumber of bytes of data available.</param>
		/// <returns>The instance of <see cref="ITaggedData">tagged data</see> created; or null if not found.</returns>
		ITaggedData Create(short tag, byte[] data, int offset, int count);
	}
}
