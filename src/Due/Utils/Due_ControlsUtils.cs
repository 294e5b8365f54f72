/*
 * Helpers for ASP.NET grids and inline styles. They read the integer ID of a clicked grid row and
 * apply a "name:value;name:value" style string to a style collection.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using FenreTix.Classes.Utils; 
using System.Runtime.InteropServices;

namespace Due.Utils
{
    [ComVisible(true)]
    public class Due_ControlsUtils
    {
        public static int GetClickedIDBySelectedDataKey(GridView gv, GridViewCommandEventArgs e)
        {
            // Returns -1 when no data key is selected; a non-numeric key makes int.Parse throw.
            if (gv.SelectedDataKey == null || gv.SelectedDataKey.Value == null) return -1;
            return int.Parse(gv.SelectedDataKey.Value.ToString());
        }
        public static int GetClickedIDByCommandArgument(GridView gv, GridViewCommandEventArgs e)
        {
            if (e.CommandArgument == null) return -1;
            int id = -1;
            // Unlike the data-key variant, a non-numeric argument returns -1 instead of throwing.
            if (int.TryParse(e.CommandArgument.ToString(), out id)) return id;
            return -1;
        }

        public static void SetStyle(CssStyleCollection cssStyleCollection, string cssStyle)
        {
            if (cssStyleCollection == null) return;
            if (cssStyle == null) return;
            string[] styleList = cssStyle.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string s in styleList)
            {
                // Splitting into at most two parts keeps any later colons in the value, e.g.
                // "background:url(a:b)" sets background to "url(a:b)"; an entry with no colon is
                // skipped.
                string[] prop = s.Split(new char[] { ':' }, 2);
                if (prop.Length < 2) continue;
                string name = prop[0].Trim();
                string value = prop[1].Trim();
                cssStyleCollection[name] = value;
            }
        }


    }
}
