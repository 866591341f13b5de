/*
 * Holds one named key binding, a key plus Alt, Ctrl and Shift flags, and renders it as readable
 * text.
 */
using System.Linq;
using System.Text;

namespace Evrilin.GtaV.Common
{
    public class KeyContainer
    {
        public bool Alt { get; set; }
        public bool Ctrl { get; set; }
        public System.Windows.Forms.Keys Key { get; set; }
        public string Name { get; set; }
        public bool Shift { get; set; }

        /// <summary>
        /// Writes the name, then the set modifiers in the fixed order Alt, Ctrl, Shift, then the
        /// key; e.g. name Menu with Ctrl and Shift on F5 gives "Menu = Ctrl+Shift+F5".
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(Name + " = ");

            if (Alt)
            {
                sb.Append("Alt+");
            }

            if (Ctrl)
            {
                sb.Append("Ctrl+");
            }

            if (Shift)
            {
                sb.Append("Shift+");
            }

            sb.Append(Key);
            return sb.ToString();
        }
    }
}
