/*
 * Turns an account number into letters, one per character, mapping each digit through a different
 * ten-letter alphabet chosen by its position; ChrTran does the per-character substitution.
 */
using System;
using System.Security.Cryptography;
using System.Security.Permissions;


namespace Jallevo.ZenlaNia.SoftwareUpdates
{
    class AccountCipher
    {
        internal string Cipher(int account)
        {
            string lclAcc = account.ToString().Trim();
            string lclRet = String.Empty;
            string lclCurCypher = String.Empty;
                                    
            string cycoFarm = "XCFGHBDEZY" + ":" + "AWUVTSMNOP" + ":" + "QRSTHGFEDC" + ":" +
            "BACFEDGHZX" + ":" + "ZYXWVUTSMN" + ":" + "OPQRSTHGFE" + ":" +
            "DCBAQRSTHG" + ":" + "FEDCBAXGOP" + ":" + "YXZWVUTMON" + ":" +
            "CBAJEDHGZX" + ":" + "UTNOMZXYVW" + ":" + "HGZXCABFED";

            for (int i = 0; i < lclAcc.Length; i++)
            {
                // Each alphabet is ten letters plus a ':' separator, so alphabet i starts at i*11.
                // For example, account 42 maps '4' through alphabet 0 (index 4, 'H') and '2'
                // through alphabet 1 (index 2, 'U'), giving "HU".
                lclCurCypher = cycoFarm.Substring((i * 10) + (i), 10);
                lclRet = lclRet + ChrTran(lclAcc.Substring(i, 1), "0123456789", lclCurCypher);
            }
            return lclRet;
        }

        public static string ChrTran(string ToBeCleaned,string ChangeThese, string IntoThese)
        {
            string tempstring = string.Empty ;
            for (int i = 0; i < ChangeThese.Length; i++)
            {

                if (i < IntoThese.Length)
                    tempstring = IntoThese.Substring(i, 1);
                else
                    tempstring = string.Empty;

                // Replacements run one source character at a time over the whole string, and a
                // source character with no partner in IntoThese is deleted.
                ToBeCleaned = ToBeCleaned.Replace(ChangeThese.Substring(i, 1), tempstring);
            }


            return ToBeCleaned;

        }
    }
}
