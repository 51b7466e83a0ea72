/*
 * Defines the error codes raised by the crypt/compress component and an exception type that
 * carries one of them. The exception builds its Message text from the stored code rather than from
 * a constructor argument, so callers can branch on the Error property and still get readable text.
 */
using System;

namespace Zenrevex.InaCryptCompress {
    // エラーコード
    public enum Error {
        errorAction,			// Invalid Action
        errorCryptMode,			// Invalid CryptMode
        errorCryptPassword,		// Invalid Password
        errorCryptRijndaelKeySize,	// Invalid Rijndael Key Size
        errorCryptDecode,		// Decrypt Error

        errorCompressMode,		// Invalid Compress Mode
        errorCompressDeflateInit,	// Deflate Init Error
        errorCompressDeflate,		// Deflate Error
        errorCompressDeflateEnd,	// Deflate End Error

        errorCompressInflateInit,	// Inflate Init Error
        errorCompressInflate,		// Inflate Error
        errorCompressInflateEnd		// Inflate End Error
    };

    /// <summary>
    /// Shares its name with System.Exception, so inside this namespace an unqualified Exception,
    /// including in catch clauses, refers to this class and not to the system base type.
    /// </summary>
    public class Exception : System.Exception {
        /// <summary>
        /// The only constructor overwrites this initial value, so every instance holds the code
        /// that was passed in.
        /// </summary>
        private Error		m_Error = Error.errorAction;

        // コンストラクタ
        public Exception(Error error) {
            m_Error = error;
        }

        // エラーコードプロパティー
        public Error Error {
            get {
                return m_Error;
            }
        }

        // エラーメッセージ
        public override string Message {
            get {
                // Maps each code to fixed English text; a value outside the enum, possible through
                // a cast such as (Error)99, falls to the default branch.
                switch (m_Error) {
                case Error.errorAction:
                    return "Invalid Action";
                case Error.errorCryptMode:
                    return "Invalid CryptMode";
                case Error.errorCryptPassword:
                    return "Invalid Password";
                case Error.errorCryptRijndaelKeySize:
                    return "Invalid Rijndael Key Size";
                case Error.errorCryptDecode:
                    return "DecryptError";

                case Error.errorCompressMode:
                    return "Invalid Compress Mode";
                case Error.errorCompressDeflateInit:
                    return "Deflate Init Error";
                case Error.errorCompressDeflate:
                    return "Deflate Error";
                case Error.errorCompressDeflateEnd:
                    return "Deflate End Error";

                case Error.errorCompressInflateInit:
                    return "Inflate Init Error";
                case Error.errorCompressInflate:
                    return "Inflate Error";
                case Error.errorCompressInflateEnd:
                    return "Inflate End Error";

                default:
                    return "Unknown Error";
                }
            }
        }
    }
}
