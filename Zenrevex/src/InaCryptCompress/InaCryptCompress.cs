/*
 * Wraps optional encryption and deflate compression in one object whose settings choose which
 * stages run. It offers three paths: one-shot Encode/Decode over a whole byte array or Base64
 * string, a streaming Begin, Encode..., End sequence that keeps stage objects in fields between
 * calls, and file helpers that run the same streaming steps over 4096-byte reads. Encoding
 * encrypts first and then compresses, and decoding reverses this by inflating first and then
 * decrypting. A Begin call sets m_BlockProcess, which switches the byte-array Encode and Decode
 * overloads from one-shot to streaming until the matching End call clears it.
 */
using System;
using System.IO;
using System.Text;

namespace Zenrevex.InaCryptCompress {
    /// <summary>
    /// Bit flags: compressPwd (3) sets both bits, so the methods test each bit with &amp; to decide
    /// whether the crypt stage, the compress stage, or both run.
    /// </summary>
    public enum Action {
        crypt		= 1,
        compress	= 2,
        compressPwd	= (crypt | compress)
    };

    public enum CryptMode {
        cryptBlowfish,		// blowfish
        cryptRijndael		// AES
    };


    /// <summary>
    /// Values are the key length in bytes and are passed to Crypt unchanged.
    /// </summary>
    public enum RijndaelKeySize {
        rijndaelKey16 = 16,
        rijndaelKey24 = 24,
        rijndaelKey32 = 32
    };

    /// <summary>
    /// -1 selects the default level, and 0 to 9 run from no compression to the smallest output.
    /// </summary>
    public enum CompressMode {
        compressDefault = -1,	// default level
        compressNone 	= 0,     	// level 0
        compressBestSpeed = 1,
        compressLevel2	= 2,
        compressLevel3	= 3,
        compressLevel4	= 4,
        compressLevel5	= 5,
        compressLevel6	= 6,
        compressLevel7	= 7,
        compressLevel8	= 8,
        compressBestSize = 9  	// Compress rate priority 
    };

    public class InaCryptCompress {
        internal Action         m_Action;	// 処理内容
        internal RijndaelKeySize m_RijndaelKeySize;				// RijndaelKey長
        internal CryptMode       m_CryptMode;					// 暗号モード
        internal CompressMode    m_CompressMode;				// 圧縮モード
        internal string         m_Password;	// パスワード
        /// <summary>
        /// True between a Begin call and its End call; while it is set, the byte-array
        /// Encode/Decode overloads feed the persistent m_Crypt and m_Compress instead of building
        /// fresh ones.
        /// </summary>
        internal bool              m_BlockProcess;	// BeginによるBlock処理フラグ
        internal Crypt             m_Crypt;
        internal Compress          m_Compress;

        // プロパティ
        public Action Action {
            set {
                // Only the three named values are accepted; a cast such as (Action)0 or (Action)4
                // throws errorAction, so m_Action always has at least one stage bit set.
                switch (value) {
                case Action.crypt:
                case Action.compress:
                case Action.compressPwd:
                    m_Action = value;
                    break;
                default:
                    throw new Exception(Error.errorAction);
                }
            }
            get {
                return m_Action;
            }
        }

        // プロパティ
        public CryptMode CryptMode {
            set {
                switch (value) {
                case CryptMode.cryptBlowfish:
                case CryptMode.cryptRijndael:
                    m_CryptMode = value;
                    break;
                default:
                    throw new Exception(Error.errorCryptMode);
                }
            }
            get {
                return m_CryptMode;
            }
        }

        // プロパティ RijndaelKeySizeプロパティ
        public RijndaelKeySize RijndaelKeySize {
            set {
                switch (value) {
                case RijndaelKeySize.rijndaelKey16:
                case RijndaelKeySize.rijndaelKey24:
                case RijndaelKeySize.rijndaelKey32:
                    m_RijndaelKeySize = value;
                    break;
                default:
                    throw new Exception(Error.errorCryptRijndaelKeySize);
                }
            }
            get {
                return m_RijndaelKeySize;
            }
        }

        // プロパティ
        public CompressMode CompressMode {
            set {
                // Accepts -1 through 9 only; a cast such as (CompressMode)10 throws
                // errorCompressMode.
                switch (value) {
                case CompressMode.compressDefault:
                case CompressMode.compressNone:
                case CompressMode.compressBestSpeed:
                case CompressMode.compressLevel2:
                case CompressMode.compressLevel3:
                case CompressMode.compressLevel4:
                case CompressMode.compressLevel5:
                case CompressMode.compressLevel6:
                case CompressMode.compressLevel7:
                case CompressMode.compressLevel8:
                case CompressMode.compressBestSize:
                    m_CompressMode = value;
                    break;
                default:
                    throw new Exception(Error.errorCompressMode);
                }
            }
            get {
                return m_CompressMode;
            }
        }

        // プロパティ
        public string Password {
            set {
                // Not validated here; it is handed to Crypt each time a crypt stage is built.
                m_Password = value;
            }
            get {
                return m_Password;
            }
        }

        // コンストラクター
        public InaCryptCompress() {
            // The license check runs first, so a rejected or expired key throws a LicenseException
            // before any field is set.
            Zenrevex.InaSetup.InaLicense.CheckLicense();
            m_Action	= Action.crypt;			// 処理内容
            m_CryptMode = CryptMode.cryptBlowfish;	// 暗号モード
            m_RijndaelKeySize = RijndaelKeySize.rijndaelKey16;
            m_CompressMode	= CompressMode.compressDefault; // 圧縮モード
            m_Password	= null;			// パスワード
            m_Crypt		= null;
            m_Compress	= null;
            m_BlockProcess = false;                     // BeginによるBlock処理フラグ
        }

        // Encode フェーズ
        public void EncodeBegin() {
            // Builds fresh stage objects for this run and discards any left from an earlier
            // sequence; the stages chosen here stay fixed until EncodeEnd, even if Action changes
            // in the meantime.
            m_Crypt = null;
            if((m_Action & Action.crypt) != 0) {
                m_Crypt = new Crypt(m_CryptMode, m_Password, m_RijndaelKeySize);
                m_Crypt.EncryptBegin();
            }

            m_Compress = null;
            if((m_Action & Action.compress) != 0) {
                m_Compress = new Compress(m_CompressMode);
                m_Compress.DeflateBegin();
            }
            m_BlockProcess = true;
        }

        public byte[] Encode(byte[] data) {
            if (m_BlockProcess == false) {
                return EncodeData(data);
            } else {
                return EncodeBlock(data);
            }
        }

        /// <summary>
        /// Always takes the one-shot path, even during a Begin/End sequence. Text is UTF-8 encoded,
        /// processed, then returned as Base64. A null string is passed on as a null array, and a
        /// null result is returned as null rather than handed to ToBase64String.
        /// </summary>
        public string Encode(string data) {
            UTF8Encoding enc	= new UTF8Encoding();
            byte[] bcodedata = EncodeData(data == null ? null : enc.GetBytes(data));
            if (bcodedata == null) return null;
            return Convert.ToBase64String(bcodedata);
        }

        /// <summary>
        /// Order matters: the ciphertext is what gets compressed, so DecodeBlock must inflate
        /// before it decrypts.
        /// </summary>
        internal byte[] EncodeBlock(byte[] data) {
            if (m_Crypt != null) {
                data = m_Crypt.Encrypt(data);
            }
            if (m_Compress != null) {
                data = m_Compress.Deflate(data);
            }
            return data;
        }
        /// <summary>
        /// Creates new stage objects on every call, so each result is self-contained and can be
        /// reversed by a single DecodeData call.
        /// </summary>
        internal byte[] EncodeData(byte[] data) {
            if((m_Action & Action.crypt) != 0) {
                Crypt crypt = new Crypt(m_CryptMode, m_Password, m_RijndaelKeySize);
                data = crypt.Encrypt(data);
            }
            if((m_Action & Action.compress) != 0) {
                Compress compress = new Compress(m_CompressMode);
                data = compress.Deflate(data);
            }
            return data;
        }

        /// <summary>
        /// Collects what the crypt stage still holds, passes it through the compressor, then
        /// appends the compressor's final output. This tail must be written after every chunk
        /// returned by earlier Encode calls. Afterwards the fields are cleared and block mode ends,
        /// so Encode returns to one-shot behaviour.
        /// </summary>
        public byte[] EncodeEnd() {
            byte[] data = null;
            // Crypt
            if (m_Crypt != null) {
                data = m_Crypt.EncryptEnd();
            }

            // Compress
            if (m_Compress != null) {
                data = m_Compress.Deflate(data);
                Compress.ConcatData(ref data,  m_Compress.DeflateEnd());
            }

            m_Crypt = null;
            m_Compress = null;
            m_BlockProcess = false;
            return data;
        }

        // Decode フェーズ
        public void DecodeBegin() {
            m_Crypt = null;
            if((m_Action & Action.crypt) != 0) {
                m_Crypt = new Crypt(m_CryptMode, m_Password, m_RijndaelKeySize);
                m_Crypt.DecryptBegin();
            }
            m_Compress = null;
            if((m_Action & Action.compress) != 0) {
                m_Compress = new Compress();
                m_Compress.InflateBegin();
            }
            m_BlockProcess = true;
        }

        public byte[] Decode(byte[] data) {
            if (m_BlockProcess == false) {
                return DecodeData(data);
            } else {
                return DecodeBlock(data);
            }
        }

        /// <summary>
        /// Input must be valid Base64, or FromBase64String throws a FormatException. It is decoded
        /// in one-shot mode and the resulting bytes are read as UTF-8.
        /// </summary>
        public string Decode(string data) {
            byte[] bdata	= DecodeData(data == null ? null : System.Convert.FromBase64String(data));
            UTF8Encoding enc	= new UTF8Encoding();
            if (bdata == null) return null;
            return enc.GetString(bdata);
        }

        internal byte[] DecodeBlock(byte[] data) {
            if (m_Compress != null) {
                data = m_Compress.Inflate(data);
            }
            if (m_Crypt != null) {
                data = m_Crypt.Decrypt(data);
            }
            return data;
        }
        internal byte[] DecodeData(byte[] data) {
            if((m_Action & Action.compress) != 0) {
                Compress compress = new Compress();
                data = compress.Inflate(data);
            }
            if((m_Action & Action.crypt) != 0) {
                Crypt crypt = new Crypt(m_CryptMode, m_Password, m_RijndaelKeySize);
                data = crypt.Decrypt(data);
            }
            return data;
        }

        /// <summary>
        /// Mirrors EncodeEnd in reverse order: the inflater's remaining output is decrypted, then
        /// whatever the decryptor still holds is appended.
        /// </summary>
        public byte[] DecodeEnd() {
            byte[] data = null;

            // Compress
            if (m_Compress != null) {
                data = m_Compress.InflateEnd();
            }

            // Crypt
            if (m_Crypt != null) {
                data = m_Crypt.Decrypt(data);
                Compress.ConcatData(ref data, m_Crypt.DecryptEnd());
            }

            m_Crypt = null;
            m_Compress = null;
            m_BlockProcess = false;
            return data;
        }

        // ファイルエンコード(FileによるBlock処理)
        public void EncodeFile(string sourceFile, string codeFile) {
            // Uses local stage objects, so it neither reads nor disturbs an active Begin/End
            // sequence on this instance.
            Crypt crypt = null;
            if((m_Action & Action.crypt) != 0) {
                crypt = new Crypt(m_CryptMode, m_Password, m_RijndaelKeySize);
                crypt.EncryptBegin();
            }
            Compress compress = null;
            if((m_Action & Action.compress) != 0) {
                compress = new Compress(m_CompressMode);
                compress.DeflateBegin();
            }

            FileStream fi = new FileStream(sourceFile,  FileMode.Open, FileAccess.Read);
            // FileMode.Create truncates codeFile if it already exists.
            FileStream fo = new FileStream(codeFile,    FileMode.Create);
            const int blockSize = 4096;
            try {
                int cnt;
                byte[] data;
                byte[] buf = new byte[blockSize];
                // Each read returns at most 4096 bytes; exactly cnt bytes are copied into a new
                // array so the stages never see leftover bytes from an earlier, longer read.
                // Example: a 10000-byte file yields chunks of 4096, 4096 and 1808 bytes.
                while (0 < (cnt = fi.Read(buf, 0, buf.Length))) {
                    data = new byte[cnt];
                    Array.Copy(buf, 0, data, 0, cnt);
                    if (crypt != null) data = crypt.Encrypt(data);
                    if (compress != null) data = compress.Deflate(data);
                    // A stage may return null while it buffers input, in which case nothing is
                    // written for that chunk.
                    if (data != null) fo.Write(data, 0, data.Length);
                }
                // After the last chunk, the stage tails are flushed in the same order as in
                // EncodeEnd.
                data = null;
                if (crypt != null) {
                    data = crypt.EncryptEnd();
                }
                if (compress != null) {
                    data = compress.Deflate(data);
                    Compress.ConcatData(ref data, compress.DeflateEnd());
                }
                if (data != null) fo.Write(data, 0, data.Length);
                fo.Close();
                fi.Close();
            } catch (Exception e) {
                fo.Close();
                fi.Close();
                throw e;
            }
        }

        // ファイルデコード(FileによるBlock処理)
        public void DecodeFile(string codeFile, string decodeFile) {
            Crypt crypt = null;
            if ((m_Action & Action.crypt) != 0) {
                crypt = new Crypt(m_CryptMode, m_Password, m_RijndaelKeySize);
                crypt.DecryptBegin();
            }
            Compress compress = null;
            if ((m_Action & Action.compress) != 0) {
                compress = new Compress(m_CompressMode);
                compress.InflateBegin();
            }

            FileStream fi = new FileStream(codeFile,	FileMode.Open, FileAccess.Read);
            FileStream fo = new FileStream(decodeFile,	FileMode.Create);
            const int blockSize = 4096;
            try {
                int cnt;
                byte[] data;
                byte[] buf = new byte[blockSize];
                // Same chunking as EncodeFile, but each chunk is inflated before it is decrypted,
                // matching the order in which EncodeFile applied the stages.
                while (0 < (cnt = fi.Read(buf, 0, buf.Length))) {
                    data = new byte[cnt];
                    Array.Copy(buf, 0, data, 0, cnt);
                    if (compress != null) data = compress.Inflate(data);
                    if (crypt != null) data = crypt.Decrypt(data);
                    if (data != null) fo.Write(data, 0, data.Length);
                }
                data = null;
                if (compress != null) {
                    data = compress.InflateEnd();
                }
                if (crypt != null) {
                    data = crypt.Decrypt(data);
                    Compress.ConcatData(ref data, crypt.DecryptEnd());
                }
                if (data != null) fo.Write(data, 0, data.Length);
                fo.Close();
                fi.Close();
            } catch (Exception e) {
                fo.Close();
                fi.Close();
                throw e;
            }
        }
    }
};
