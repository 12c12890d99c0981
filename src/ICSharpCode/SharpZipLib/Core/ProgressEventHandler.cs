using System;

namespace ICSharpCode.SharpZipLib.Core
{
	/// <summary>
	/// Registered delegates of this type are called when a file is completed during scanning.
	/// </summary>
	public delegate void CompletedFileHandler(object sender, ScanEventArgs e);

	/// <summary>
	/// Delegate invoked when a directory failure is detected.
	/// </summary>
	public delegate void DirectoryFailureHandler(object sender, ScanFailureEventArgs e);

	/// <summary>
	/// Delegate invoked when a file failure is detected.
	/// </summary>
	public delegate void FileFailureHandler(object sender, ScanFailureEventArgs e);

	/// <summary>
	/// Delegate invoked during processing of files or directories
	/// </summary>
	public delegate void ProcessDirectoryHandler(object sender, DirectoryEventArgs e);

	/// <summary>
	/// Delegate invoked during processing of a file.
	/// </summary>
	public delegate void ProcessFileHandler(object sender, ScanEventArgs e);

	/// <summary>
	/// Registered delegates of this type are called when a directory or is processed during scanning.
	/// </summary>
	public delegate void ProgressHandler(object sender, ProgressEventArgs e);
}
