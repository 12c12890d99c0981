using System;

namespace ICSharpCode.SharpZipLib.Zip
{
	/// <summary>
	/// Defines facilities for data storage when updating Zip Archives.
	/// </summary>
	public interface IArchiveStorage
	{
		/// <summary>
		/// Get the <see cref="FileUpdateMode"/> applicable to updates.
		/// </summary>
		FileUpdateMode UpdateMode
		{
			// Safe routes changes through GetTemporaryOutput and ConvertTemporaryToFinal so the
			// original stays intact until the end; Direct writes through OpenForDirectUpdate on
			// the source. Only a getter is declared, so callers read the mode but cannot change it
			// through this interface.
			get;
		}

		/// <summary>
		/// Get an empty, temporary <see cref="System.IO.Stream">output stream</see>
		/// for the new or updated archive.
		/// </summary>
		/// <returns>Returns an empty, temporary <see cref="System.IO.Stream">output stream</see>.</returns>
		System.IO.Stream GetTemporaryOutput();

		/// <summary>
		/// Convert a temporary <see cref="System.IO.Stream"/> to the final stream required.
		/// </summary>
		/// <returns>Returns a <see cref="System.IO.Stream"/> created from the temporary storage.</returns>
		System.IO.Stream ConvertTemporaryToFinal();

		/// <summary>
		/// Return a temporary copy of the specified <see cref="System.IO.Stream">input stream</see>
		/// </summary>
		/// <param name="stream">The stream to make a local temporary copy of.</param>
		/// <returns>Returns a temporary <see cref="System.IO.Stream"/> that is a copy of the input.</returns>
		System.IO.Stream MakeTemporaryCopy(System.IO.Stream stream);

		/// <summary>
		/// Return a <see cref="System.IO.Stream">stream</see> suitable for performing direct updates on the original source.
		/// </summary>
		/// <param name="stream">The <see cref="System.IO.Stream">source stream</see>.</param>
		/// <returns>
		/// A <see cref="System.IO.Stream"/> suitable for direct, safe updating of the original contents.
		/// </returns>
		System.IO.Stream OpenForDirectUpdate(System.IO.Stream stream);

		/// <summary>
		/// Dispose of this instance.
		/// </summary>
		void Dispose();
	}
}
