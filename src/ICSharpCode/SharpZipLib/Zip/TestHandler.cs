namespace ICSharpCode.SharpZipLib.Zip
{
	///	<summary>
	/// Used to advise clients of 'events' while processing archives
	///	</summary>
	public delegate void ZipTestResultHandler(TestStatus status, string message);
}
