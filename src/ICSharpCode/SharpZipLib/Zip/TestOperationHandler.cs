namespace ICSharpCode.SharpZipLib.Zip
{
	/// <summary>
	/// Operations to test.
	/// </summary>
	/// <seealso cref="TestStrategy"/>
	///	<seealso cref="ZipTestResultHandler"/>
	public enum TestOperation {
		///	<summary>
		/// Setting up testing.
		/// </summary>
		Initialising,

		/// <summary>
		/// Testing an individual entries header
		/// </summary>
		EntryHeader,

		/// <summary>
		/// Testing an individual entries data
		/// </summary>
		EntryData,

		/// <summary>
		/// Testing an individual entry has completed.
		/// </summary>
		EntryComplete,

		/// <summary>
		/// Running miscellaneous tests
		/// </summary>
		MiscellaneousTests,

		/// <summary>
		/// Testing is complete
		/// </summary>
		Complete
	}
        
	/// <summary>
	/// The strategy to apply to testing.
	/// </summary>
	public enum TestStrategy {
		/// <summary>
		/// Find the first error only.
		/// </summary>
		FindFirstError,

		/// <summary>
		/// Find all possible errors.
		/// </summary>
		FindAllErrors
	}
}
