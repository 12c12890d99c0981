using System;

using ICSharpCode.SharpZipLib.Core;

namespace ICSharpCode.SharpZipLib.BZip2 {
    /// <summary>
    /// An example class to demonstrate compression and decompression of BZip2 streams.
    /// </summary>
    public static class BZip2 {
        /// <summary>
        /// Decompress the <paramref name="inStream">input</paramref> writing
        /// uncompressed data to the <paramref name="outStream">output stream</paramref>
        /// </summary>
        /// <param name="inStream">The readable stream containing data to decompress.</param>
        /// <param name="outStream">The output stream to receive the decompressed data.</param>
        /// <param name="isStreamOwner">Both streams are closed on completion if true.</param>
        public static void Decompress(System.IO.Stream inStream, System.IO.Stream outStream, bool isStreamOwner) {
            // Checked before any stream is wrapped, so nothing has been closed when this throws.
            if ( inStream == null || outStream == null ) {
                throw new Exception("Null Stream");
            }

            try {
                using ( BZip2InputStream bzipInput = new BZip2InputStream(inStream) ) {
                    // When this is false, disposing the wrapper leaves inStream open and outStream
                    // is not closed below, so the caller keeps ownership of both.
                    bzipInput.IsStreamOwner = isStreamOwner;
                    // One 4096-byte buffer is reused for every chunk until the input ends.
                    StreamUtils.Copy(bzipInput, outStream, new byte[4096]);
                }
            } finally {
                // This runs from finally, so outStream is closed even when decompression throws,
                // for example on corrupt data.
                if ( isStreamOwner ) {
                    // inStream is closed by the above call to Dispose
                    // we just have to close the outStream here.
                    outStream.Close();
                }
            }
        }

        /// <summary>
        /// Compress the <paramref name="inStream">input stream</paramref> sending
        /// result data to <paramref name="outStream">output stream</paramref>
        /// </summary>
        /// <param name="inStream">The readable stream to compress.</param>
        /// <param name="outStream">The output stream to receive the compressed data.</param>
        /// <param name="isStreamOwner">Both streams are closed on completion if true.</param>
        /// <param name="level">Block size acts as compression level (1 to 9) with 1 giving
        /// the lowest compression and 9 the highest.</param>
        public static void Compress(System.IO.Stream inStream, System.IO.Stream outStream, bool isStreamOwner, int level) {
            // Do NOT allow null streams as this class is usually explicity used in a FileSystemScanner.
            // Using it this way ensures that both streams are closed on completion.
            if ( inStream == null || outStream == null ) {
                throw new Exception("Null Stream");
            }

            try {
                // The level is passed straight to the output stream as its block size.
                using ( BZip2OutputStream bzipOutput = new BZip2OutputStream(outStream, level) ) {
                    // When this is false, neither stream is closed here. The compressed data is
                    // still finished on Dispose, but the caller must close outStream.
                    bzipOutput.IsStreamOwner = isStreamOwner;
                    StreamUtils.Copy(inStream, bzipOutput, new byte[4096]);
                }
            } finally {
                // This runs from finally, so inStream is closed even if compression fails partway.
                if ( isStreamOwner ) {
                    // outStream is closed by the above call to its Dispose
                    // we just have to close the inStream here.
                    inStream.Close();
                }
            }
        }
    }
}
