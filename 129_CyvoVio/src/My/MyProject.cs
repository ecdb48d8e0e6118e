using Microsoft.VisualBasic.Devices;

namespace CyvoVio.My
{
    /// <summary>
    /// The VB "My" objects the dialogs reach: the computer (registry) and the default instance of
    /// each form, created on first use and again once disposed.
    /// </summary>
    internal static class MyProject
    {
        public static readonly Computer Computer = new Computer();

        internal static class Forms
        {
            private static CyvoVio.Main m_Main;
            private static CyvoVio.DlgInfosBase m_DlgInfosBase;

            public static CyvoVio.Main Main
            {
                get
                {
                    if (m_Main == null || m_Main.IsDisposed)
                        m_Main = new CyvoVio.Main();
                    return m_Main;
                }
                set { m_Main = value; }
            }

            public static CyvoVio.DlgInfosBase DlgInfosBase
            {
                get
                {
                    if (m_DlgInfosBase == null || m_DlgInfosBase.IsDisposed)
                        m_DlgInfosBase = new CyvoVio.DlgInfosBase();
                    return m_DlgInfosBase;
                }
                set { m_DlgInfosBase = value; }
            }
        }
    }
}
