/*
 * Builds and checks license keys made of four 16-bit words: a product/version word, two words of
 * key data and a checksum word that makes all four sum to a multiple of 65536. The words are
 * written as hexadecimal digits interleaved across four dash-separated groups. MakeEvalKey sets
 * bit 31 of the key data and packs a start date and day count into the rest, while
 * MakeRegisteredKey keeps a registration number below bit 31, which GetRegisterInfo tests.
 * GetLicenseInfo turns a key into a status code, and the CheckLicense overloads throw a
 * LicenseException carrying the executing assembly's name for the negative codes.
 */
using System;
using System.Reflection;
using System.ComponentModel;

namespace Zenrevex.InaSetup {
    internal partial class InaLicense {
        /// <summary>
        /// Must stay in ascending character order because ParseDigit uses binary search; '0'-'9'
        /// (48-57) sort before 'A'-'F' (65-70).
        /// </summary>
        internal static char [] m_Digits = new char[]  {
            '0', '1', '2', '3', '4', '5', '6', '7', '8', '9',
            'A', 'B', 'C', 'D', 'E', 'F' };
        /// <summary>
        /// Expects 0 to 15; any other value indexes outside the table.
        /// </summary>
        internal static char MakeDigit(int nDigit) {
            return m_Digits[nDigit];
        }
        internal static int ParseDigit(char chDigit) {
            // Upper-cases first, so 'a'-'f' parse like 'A'-'F'; any other character gives a
            // negative BinarySearch result, which ParseLicenseKey rejects.
            return Array.BinarySearch(m_Digits, char.ToUpper(chDigit));
        }

        internal static void ThrowLicenseException(string message) {
            // Fallback name, kept when the assembly name cannot be read; any exception from the
            // lookup is swallowed so the license exception is still thrown.
            string asmName = "Component";
            try {
                string location = System.Reflection.Assembly.GetExecutingAssembly().Location;
                AssemblyName asm = AssemblyName.GetAssemblyName(location);
                asmName = asm.Name;
            } catch (Exception) {}
            throw new LicenseException(typeof(InaLicense), null, asmName + " " + message);
        }

        /// <summary>
        /// Word 0 holds the product id in its high byte and the version in its low byte, words 1
        /// and 2 are the low and high 16 bits of nKeyData, and word 3 brings the sum up to a
        /// multiple of 65536. Example: words 0x1234, 0x0005 and 0x0000 sum to 0x1239, so word 3 is
        /// 0xEDC7 and the total is 0x10000.
        /// </summary>
        internal static string MakeLicenseKey(int nProdId, int nVerId, long nKeyData) {
            int [] rekeyn = new int[4];
            rekeyn[0] = (nProdId % 256) *256 + (nVerId % 256)*1;
            rekeyn[1] = (int)(nKeyData % 65536);
            rekeyn[2] = (int)(nKeyData / 65536 % 65536);

            long sum = 0;
            for (int i = 0; i < rekeyn.Length - 1; i ++) {
                sum += rekeyn[i];
            }
            rekeyn[3] = (int)(65536 - (sum & 65535));
            
            string relicenseKey = "";
            // j takes the values 4096, 256, 16 and 1, so each group holds the same hex digit
            // position of all four words rather than one whole word. Continuing the example, the
            // key is 100E-200D-300C-4507.
            for (int j = 16 * 16 *16; j > 0; j >>= 4) {
                if (j < 16*16*16) {
                    relicenseKey += '-';
                }
                for (int i = 0; i < rekeyn.Length; i ++) {
                    relicenseKey += MakeDigit((rekeyn[i] / j) % (16));
                }
            }
            return relicenseKey;
        }


        // 試用期間の計算
        // dataStart : 開始日
        // nDayCount : 試用日数
        public static string MakeEvalKey(int nProdId, int nVerId, System.DateTime dateStart, int nDayCount) {
            // Bit 31 marks an evaluation key. Bits 16-30 hold the day count, bits 9-14 the years
            // since 2000, bits 5-8 the month minus one and bits 0-4 the day minus one. Each field
            // is reduced modulo its width, so a day count of 32768 wraps to 0.
            long nKeyData = (1L<<31) + 
                ((nDayCount % (1 << 15)) << 16) +   // [15bit:試用開始日からの日数]
                (((dateStart.Year - 2000) % (1 << 6)) << 9) +       // [6bit:年]
                (((dateStart.Month - 1) % (1 << 4)) << 5) +         // [4bit:月]
                (((dateStart.Day - 1) % (1 << 5)) * 1);          // [5bit:日]
            return MakeLicenseKey(nProdId, nVerId, nKeyData);
        }

        // 正規登録
        public static string MakeRegisteredKey(int nProdId, int nVerId, int nProdNum) {
            // Reduced below 2^31 so bit 31 stays clear, which is how GetRegisterInfo tells a
            // registration from evaluation data.
            long nKeyData = nProdNum % (1L << 31);
            return MakeLicenseKey(nProdId, nVerId, nKeyData);
        }

        internal static bool ParseLicenseKey(string key, out int nProdId, out int nVerId, out long nKeyData) {
            nProdId = nVerId = 0;
            nKeyData = 0;
            int pos = 0;
            int [] rekeyn = {0, 0, 0, 0};
            // Requires a dash before groups 2 to 4. The i-th digit of each group is shifted into
            // word i, which reverses MakeLicenseKey's interleaving. The loops stop at the end of
            // the string, and the length check afterwards rejects any trailing text.
            for (int k = 0; k < 4 && pos < key.Length; k ++) {
                if (0 < k) {
                    if ('-' != key[pos]) return false;
                    pos ++;
                }
                for (int i = 0; i < rekeyn.Length && pos < key.Length; i ++) {
                    int nVal = ParseDigit(key[pos]);
                    if (0 <= nVal && nVal < m_Digits.Length) {
                        rekeyn[i] = (rekeyn[i] * (16)) % (1 << 16) +  nVal % (16);
                        pos ++;
                    } else {
                        return false;
                    }
                }
            }
            if (key.Length != pos) return false;
            long sum = 0;
            for (int i = 0; i < rekeyn.Length; i ++) {
                sum += rekeyn[i];
            }
            // Rejects any key whose four words do not sum to a multiple of 65536, so a single
            // changed digit fails here.
            if (sum % (65536) != 0) {
                return false;
            }
            nProdId = rekeyn[0] / (256);
            nVerId = rekeyn[0] % 256;
            // Words 1 and 2 are recombined as the low and high halves, inverting the split in
            // MakeLicenseKey.
            nKeyData = rekeyn[1] % (1*65536) + rekeyn[2] % (1*65536) * 65536L;
            return true;
        }

        internal static bool GetRegisterInfo(long nKeyData, out int nProdNum) {
            // Key data below 2^31 is a registration and yields its number; with bit 31 set the
            // method returns false and sets the number to 0.
            if ((nKeyData / (1L << 31)) == 0) {
                nProdNum = (int)(nKeyData % (1L << 31));
                return true;
            } else {
                nProdNum = 0;
                return false;
            }
        }

        /// <summary>
        /// Default key used by every overload that takes no key, including the constructor's
        /// CheckLicense call.
        /// </summary>
        internal static string m_LicenseKey = "000F-100E-000F-130C";

        public static string Key {
            get {
                return m_LicenseKey;
            }
        }

        /// <summary>
        /// Returns -1 when parsing fails or the start date lies after now. For evaluation data it
        /// returns -2 once the day count has elapsed and otherwise the number of days left; when
        /// GetEvalInfo rejects the key data it returns 0. Example: a 30-day key started 10 whole
        /// days ago returns 20.
        /// </summary>
        public static int GetLicenseInfo(string key,
            out int nLicProdId, out int nLicVerId) {

            long nKeyData = 0;
            if (ParseLicenseKey(key, out nLicProdId, out nLicVerId, out nKeyData) == false) {
                return -1;
            }
            int nDayCount = 0;
            System.DateTime dateStart = System.DateTime.Now;
            if (GetEvalInfo(nKeyData, out dateStart, out nDayCount)) {
                int nPassDays = (System.DateTime.Now - dateStart).Days;
                if (nPassDays < 0) {    // バージョンアップしたときなど
                    return -1;
                } else if (nDayCount <= nPassDays) {
                    return -2;
                } else {
                    return (nDayCount - nPassDays);
                }
            } else {    //  正規ライセンス
                return 0;
            }
        }
        public static int GetLicenseInfo(string key) {
            int nLicProdId = 0, nLicVerId = 0;
            return GetLicenseInfo(key, out nLicProdId, out nLicVerId);
        }
        public static int GetLicenseInfo() {
            return GetLicenseInfo(m_LicenseKey);
        }

        public static void CheckLicense() {
            CheckLicense(m_LicenseKey);
        }
        public static void CheckLicense(string key) {
            // Positive day counts fall through the default case together with registered keys, so
            // an evaluation key still inside its period passes without an exception.
            switch (GetLicenseInfo(key)) {
            case 0: // 登録版
            default:
                break;
            case -1: // ライセンス情報
                ThrowLicenseException("not registered");
                break;
            case -2: // 試用期間切れ
                ThrowLicenseException("evaluation period expired");
                break;
            }
        }

        public static void CheckLicense(int nProdId, int nVerId) {
            CheckLicense(m_LicenseKey, nProdId, nVerId);
        }
        public static void CheckLicense(string key, int nProdId, int nVerId) {
            int nLicProdId=0, nLicVerId=0;
            int ret = GetLicenseInfo(key, out nLicProdId, out nLicVerId);
            // Product and version are compared before the status, so a mismatch is reported as not
            // registered even for an expired key; after a parse failure both ids are 0.
            if (nLicProdId != nProdId || nLicVerId != nVerId) {
                ThrowLicenseException("not registered");
            }
            switch (ret) {
            case 0: // 登録版
            default:
                break;
            case -1: // ライセンス情報
                ThrowLicenseException("not registered");
                break;
            case -2: // 試用期間切れ
                ThrowLicenseException("evaluation period expired");
                break;
            }
        }

        public static bool CheckRegisterLicense(int nProdId, int nVerId) {
            return CheckRegisterLicense(m_LicenseKey, nProdId, nVerId);
        }
        /// <summary>
        /// True only for a registered key (code 0) that matches both ids; evaluation keys still
        /// inside their period return false here.
        /// </summary>
        public static bool CheckRegisterLicense(string key, int nProdId, int nVerId) {
            int nLicProdId=0, nLicVerId=0;
            return ((GetLicenseInfo(key, out nLicProdId, out nLicVerId) == 0)
                && nProdId == nLicProdId 
                && nVerId == nLicVerId);
        }

        // 正規登録でなくて、期間限定のとき、true
        public static bool GetEvalInfo(string key,
            out int nProdId, out int nVerId,
            out DateTime dateBegin, out DateTime dateEnd) {

            long nKeyData = 0;
            int nDayCount = 0;
            if (ParseLicenseKey(key, out nProdId, out nVerId, out nKeyData)
                && GetEvalInfo(nKeyData, out dateBegin, out nDayCount)) {
                System.TimeSpan ts = new System.TimeSpan(nDayCount, 0, 0, 0);
                dateEnd = dateBegin + ts;
                return true;
            } else {
                // On failure the out values are reset, so callers see zero ids and
                // DateTime.MinValue rather than partial parse results.
                nProdId = nVerId = 0;
                dateBegin = dateEnd = DateTime.MinValue;
                return false;
            }
        }

        public static bool GetEvalInfo(
            out int nProdId, out int nVerId,
            out DateTime dateBegin, out DateTime dateEnd) {
            return GetEvalInfo(m_LicenseKey, out nProdId, out nVerId, out dateBegin, out dateEnd);
        }

        public static bool GetRegisterInfo(string key,
            out int nProdId, out int nVerId, out int nProdNum) {

            nProdNum = 0;
            long nKeyData = 0;
            // The && short-circuit leaves nProdNum at 0 when parsing fails, while the ids keep
            // whatever the parse left in them.
            return (ParseLicenseKey(key, out nProdId, out nVerId, out nKeyData) &&
                GetRegisterInfo(nKeyData, out nProdNum));
        }
        public static bool GetRegisterInfo(
            out int nProdId, out int nVerId, out int nProdNum) {
            return GetRegisterInfo(m_LicenseKey, out nProdId, out nVerId, out nProdNum);
        }

        public static bool GetRegisterInfo(string key,
            out int nProdNum) {

            int nProdId = 0, nVerId = 0;
            return GetRegisterInfo(key, out nProdId, out nVerId, out nProdNum);
        }
        public static bool GetRegisterInfo(
            out int nProdNum) {
            return GetRegisterInfo(m_LicenseKey, out nProdNum);
        }
    }
}
