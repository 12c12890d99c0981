namespace ICSharpCode.SharpZipLib.Tar
{
	/// <summary>
	/// This delegate is invoked during processing of TarOutputStream or TarInputStream for each 
	/// header or block.
	/// </summary>
	public delegate void ProgressMessageHandler(TarArchive archive, TarEntry entry, string message);
}
