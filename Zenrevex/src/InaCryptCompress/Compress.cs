/*
 * Runs zlib deflate or inflate over one BouncyCastle ZStream. A Begin call opens the stream. Each
 * block call feeds its bytes through Process and returns what zlib produced for it. The End call
 * checks that the stream end was reached before it releases the stream. A block call made with no
 * stream open runs Begin, the block and End together, so the caller gets the whole result at once.
 */
using System;
using Org.BouncyCastle.Utilities.Zlib;

namespace Zenrevex.InaCryptCompress {
    // zlib deflate/inflate, block by block between Begin and End, or all at once without Begin.
    internal class Compress {
        private CompressMode m_CompressMode;
        private ZStream      m_Stream;     // null: no Begin, one call does the whole data
        private bool         m_StreamEnd;  // the end of the compressed stream was reached

        internal Compress() : this(CompressMode.compressDefault) {
        }

        internal Compress(CompressMode mode) {
            m_CompressMode = mode;
        }

        /// <summary>
        /// Appends b to a. A null b leaves a as it is, and a null a takes b itself without a copy.
        /// Otherwise, for example, a 3-byte a and a 2-byte b give a new 5-byte array.
        /// </summary>
        internal static void ConcatData(ref byte[] a, byte[] b) {
            if (b == null) return;
            if (a == null) {
                a = b;
                return;
            }
            byte[] c = new byte[a.Length + b.Length];
            Array.Copy(a, 0, c, 0, a.Length);
            Array.Copy(b, 0, c, a.Length, b.Length);
            a = c;
        }

        // Deflate
        internal void DeflateBegin() {
            m_Stream = new ZStream();
            m_StreamEnd = false;
            // The mode's int value is passed as the deflate level.
            if (m_Stream.deflateInit((int)m_CompressMode) != JZlib.Z_OK) throw new Exception(Error.errorCompressDeflateInit);
        }

        internal byte[] Deflate(byte[] data) {
            // One-shot path: after DeflateBegin the stream exists, so the inner call reaches
            // Process, and DeflateEnd adds what zlib still held back.
            if (m_Stream == null) {
                if (data == null) return null;
                DeflateBegin();
                byte[] all = Deflate(data);
                ConcatData(ref all, DeflateEnd());
                return all;
            }
            if (data == null) return null;
            // With Z_NO_FLUSH zlib may keep input buffered, so a block can return null. The held
            // data comes out of DeflateEnd.
            return Process(data, JZlib.Z_NO_FLUSH, true, Error.errorCompressDeflate);
        }

        internal byte[] DeflateEnd() {
            // Z_FINISH with no input flushes the buffered data and the stream trailer.
            byte[] data = Process(null, JZlib.Z_FINISH, true, Error.errorCompressDeflateEnd);
            if (!m_StreamEnd) throw new Exception(Error.errorCompressDeflateEnd);
            m_Stream.deflateEnd();
            m_Stream = null;
            return data;
        }

        // Inflate
        internal void InflateBegin() {
            m_Stream = new ZStream();
            m_StreamEnd = false;
            if (m_Stream.inflateInit() != JZlib.Z_OK) throw new Exception(Error.errorCompressInflateInit);
        }

        internal byte[] Inflate(byte[] data) {
            if (m_Stream == null) {
                if (data == null) return null;
                InflateBegin();
                byte[] all = Inflate(data);
                ConcatData(ref all, InflateEnd());
                return all;
            }
            if (data == null) return null;
            return Process(data, JZlib.Z_NO_FLUSH, false, Error.errorCompressInflate);
        }

        internal byte[] InflateEnd() {
            // All output was taken block by block: a stream that did not reach its end is cut short.
            if (!m_StreamEnd) throw new Exception(Error.errorCompressInflateEnd);
            m_Stream.inflateEnd();
            m_Stream = null;
            // Returns null, which ConcatData ignores in the one-shot path.
            return null;
        }

        private byte[] Process(byte[] data, int flush, bool deflate, Error error) {
            byte[] output = null;
            byte[] buf = new byte[4096];
            // A null block becomes an empty array so avail_in is 0, as the finishing call needs.
            m_Stream.next_in = data == null ? new byte[0] : data;
            m_Stream.next_in_index = 0;
            m_Stream.avail_in = m_Stream.next_in.Length;
            // Repeats while zlib fills the whole buffer. For example, 10000 bytes of output come
            // out as 4096, 4096 and 1808, and the short last part ends the loop. Reaching the
            // stream end also ends it.
            do {
                m_Stream.next_out = buf;
                m_Stream.next_out_index = 0;
                m_Stream.avail_out = buf.Length;
                int ret = deflate ? m_Stream.deflate(flush) : m_Stream.inflate(flush);
                if (ret == JZlib.Z_STREAM_END) {
                    m_StreamEnd = true;
                } else if (ret == JZlib.Z_BUF_ERROR) {
                    break;
                } else if (ret != JZlib.Z_OK) {
                    throw new Exception(error);
                }
                // Bytes written in this pass: the buffer size minus the space zlib left.
                int cnt = buf.Length - m_Stream.avail_out;
                if (cnt > 0) {
                    byte[] part = new byte[cnt];
                    Array.Copy(buf, 0, part, 0, cnt);
                    ConcatData(ref output, part);
                }
            } while (!m_StreamEnd && m_Stream.avail_out == 0);
            return output;
        }
    }
}
