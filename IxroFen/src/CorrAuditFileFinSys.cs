using System;

namespace IxroFen
{
	/// <summary>
	/// Summary description for CorrAuditFileFinSys.
	/// </summary>
	public class CorrAuditFileFinSys : CorrAuditFile
	{
        #region Ledger

        /// <summary>
        /// Correction function to correct ledger entries specific to this source accounting system
        /// </summary>
        /// <param name="GeneralLedger"></param>
        public override void CorrectLedger(GeneralLedger GeneralLedger)
        {
            // Only the first character of the trimmed, lower-cased type is tested, so "B", "
            // balans" and "b..." all become "1"; an empty or all-blank type falls to the default.
            switch (GeneralLedger.AccountType.ToString().Trim().ToLower().PadRight(1).Substring(0, 1))
            {
                case "b":
                    // Account type 1 marks a balance sheet account.
                    GeneralLedger.AccountType = "1";
                    break;

                default:
                    // Every other type, including unknown ones, is treated as profit and loss (2).
                    GeneralLedger.AccountType = "2";
                    break;
            }
        }
        /// <summary>
        /// Correction function to correct ledger mutations specific to this source accounting system
        /// </summary>
        /// <param name="LedgerMutation"></param>
        public override void CorrectLedgerMutation(LedgerMutation LedgerMutation)
        {
            // Period handling is left entirely to the base correction.
            base.CorrectLedgerMutation(LedgerMutation);
        }

        #endregion Ledger
    }
}
