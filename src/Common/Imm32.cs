/*
 * Forces the Hangul input mode on every control of a ribbon form and converts full-width digits
 * and stops typed into it to ASCII. SetFormImeToHangul walks the form's control tree and
 * subscribes three handlers to each control: Enter and KeyDown set ImeMode, and KeyPress rewrites
 * the character. Input-method functions from imm32.dll and two constants are also declared.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using LORLENO.Public.Common;
using DevExpress.XtraBars.Ribbon;

namespace LORLENO.Public.Common
{
    public class Imm32
    {
        [DllImport("imm32.dll")]
        public static extern IntPtr ImmGetContext( IntPtr hwnd );

        [DllImport("imm32.dll")]
        public static extern bool ImmGetOpenStatus( IntPtr himc );
        [DllImport("imm32.dll")]
        public static extern bool ImmSetOpenStatus( IntPtr himc , bool fOpen );

        [DllImport("imm32.dll")]
        public static extern bool ImmGetConversionStatus( IntPtr himc , ref int lpfdwConversion , ref int lpfdwSentence );

        [DllImport("imm32.dll")]
        public static extern int ImmSimulateHotKey( IntPtr hwnd , int lngHotkey );

        public const int IME_CMODE_FULLSHAPE = 8;
        public const int IME_CHOTKEY_SHAPE_TOGGLE = 17;


        public Imm32()
        {
        }

        public void SetFormImeToHangul( RibbonForm p_Form )
        {
            foreach ( Control l_Control in p_Form.Controls )
            {
                SetControlImeToHangul(l_Control);
            }
        }

        /// <summary>
        /// Children are wired before their parent, and containers get the handlers too; controls
        /// added after the call get none, and calling twice subscribes each handler twice.
        /// </summary>
        private void SetControlImeToHangul( Control p_Control )
        {
            if ( p_Control.HasChildren )
            {
                foreach ( Control l_Control in p_Control.Controls )
                {
                    SetControlImeToHangul(l_Control);
                }
            }
            p_Control.KeyDown += new KeyEventHandler(p_Control_KeyDown);
            p_Control.KeyPress += new KeyPressEventHandler(p_Control_KeyPress);
            p_Control.Enter += new EventHandler(p_Control_Enter);
        }

        private void p_Control_KeyDown( object sender , KeyEventArgs e )
        {
            ( sender as Control ).ImeMode = ImeMode.Hangul;
        }

        private void p_Control_KeyPress( object sender , KeyPressEventArgs e )
        {
            // Each full-width character maps by position to the ASCII character at the same index,
            // so '３' at index 3 becomes '3' and both stops become '.'; any other character gives
            // -1 and passes through unchanged.
            int l_i = "０１２３４５６７８９。．".IndexOf(e.KeyChar);
            if ( l_i > -1 ) e.KeyChar = "0123456789.."[l_i];
        }

        private void p_Control_Enter( object sender , EventArgs e )
        {
            ( sender as  Control ).ImeMode = ImeMode.Hangul;
        }
    }
}
