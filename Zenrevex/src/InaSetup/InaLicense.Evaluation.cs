/*
 * Unpacks a trial key's start date and day count from a long; values under 2^31 in size are no
 * trial. Bits 16–30 give days; bits 9–14, 5–8, 0–4 give year past 2000, month−1, day−1.
 */
using System;

namespace Zenrevex.InaSetup {
    internal partial class InaLicense {
        // 試用キーのとき true: MakeEvalKey の逆
        internal static bool GetEvalInfo(long nKeyData, out DateTime dateStart, out int nDayCount) {
            if ((nKeyData / (1L << 31)) == 0) {
                dateStart = DateTime.MinValue;
                nDayCount = 0;
                return false;
            }
            nDayCount = (int)((nKeyData >> 16) % (1 << 15));
            dateStart = new DateTime(2000 + (int)((nKeyData >> 9) % (1 << 6)),
                (int)((nKeyData >> 5) % (1 << 4)) + 1,
                (int)(nKeyData % (1 << 5)) + 1);
            return true;
        }
    }
}
