/*
 * Decides at startup whether this application may run, by finding processes with the same
 * executable file name through a WMI query. CheckAppDuplication classifies what it finds and hands
 * back the same user's earlier process through its out parameter. Application_Startup then
 * continues normally, brings that earlier process forward and exits, or shows a message and exits.
 */
using System;
using System.Windows;
using System.Runtime.InteropServices;
using System.Management;
using System.Diagnostics;
using System.IO;

namespace TouchScreenFirmwareUpdateTool
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        [DllImport("USER32.DLL")]
        static extern int ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("USER32.DLL")]
        static extern bool SetForegroundWindow(IntPtr hWnd);

        const string METHOD_GET_OWNER = "GetOwner";
        const int RET_NUM_GET_OWNER = 2;
        const int INDEX_USER_NAME = 0;
        const string NAME_PROCESS_ID = "ProcessId";

        /// <summary>
        /// Result of the duplicate check; None is also the default whenever no second matching
        /// process exists.
        /// </summary>
        private enum AppDuplication : int
        {
            Own,
            OtherUser,
            None
        }

        /// <summary>
        /// アプリケーション起動直後の処理.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            var appName = Path.GetFileName(System.Windows.Forms.Application.ExecutablePath);

            Process otherProcess = null;

            // otherProcess is set only when the result is Own, so it is dereferenced only in that
            // branch.
            switch (CheckAppDuplication(appName, out otherProcess))
            {
                case App.AppDuplication.Own:
                    //自ユーザーの前回起動インスタンスが存在する場合.
                    //前回起動しているインスタンスを最前面へ表示し、新規に起動したインスタンスを終了.
                    SetForegroundWindow(otherProcess.MainWindowHandle);
                    this.Shutdown();
                    break;
                case App.AppDuplication.OtherUser:
                    //他ユーザーの前回起動インスタンスが存在する場合.
                    //エラーを表示し、終了.
                    MessageBox.Show(TouchScreenFirmwareUpdateTool.Properties.Resources.ApplicationDuplicatedMessage, TouchScreenFirmwareUpdateTool.Properties.Resources.ApplicationDuplicatedMessageTitle);
                    this.Shutdown();
                    break;
                case App.AppDuplication.None:
                    //前回起動インスタンスが存在しない場合は、通常起動.
                    break;
                default:
                    this.Shutdown();
                    break;
            }
        }


        /// <summary>
        /// 二重起動判定.
        /// </summary>
        /// <param name="appFileName"></param>
        /// <param name="otherProcess"></param>
        /// <returns></returns>
        private AppDuplication CheckAppDuplication(string appFileName, out Process otherProcess)
        {
            var appDuplication = AppDuplication.None;
            otherProcess = null;

            // Backslashes and single quotes are escaped so the file name stays inside the quoted
            // WQL literal, e.g. a'b.exe becomes a\'b.exe.
            var escapedFileName = (appFileName ?? string.Empty).Replace("\\", "\\\\").Replace("'", "\\'");
            var mos = new ManagementObjectSearcher("SELECT * FROM Win32_Process Where Name = '" + escapedFileName + "'");
            var items = mos.Get();
            // The query also returns the current process, so a count of 1 means no other instance
            // and the result stays None.
            if (items.Count > 1)
            {
                foreach (ManagementObject mo in items)
                {
                    // GetOwner fills two output values, user name then domain; only the user name
                    // is compared, so the domain is ignored.
                    var ret = new object[RET_NUM_GET_OWNER];
                    mo.InvokeMethod(METHOD_GET_OWNER, ret);

                    //起動しているプロセスと自身のプロセスのユーザーが同じ場合.
                    if (Environment.UserName == (ret[INDEX_USER_NAME] as string))
                    {
                        var id = mo[NAME_PROCESS_ID];

                        if (id != null)
                        {
                            var idValue = 0;
                            // ProcessId comes back as a boxed WMI value, so it is read through its
                            // string form.
                            if (int.TryParse(id.ToString(), out idValue))
                            {
                                //起動しているプロセスから自身を除外し存在した場合
                                //返却し先に進む.
                                if (Process.GetCurrentProcess().Id != idValue)
                                {
                                    var process = Process.GetProcessById(idValue);

                                    if (process != null)
                                    {
                                        otherProcess = process;
                                        // The loop stops at the first matching process; any
                                        // further same-user instances are not examined.
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                
                //プロセス一覧が存在し他のユーザーから起動したプロセスを検出した場合.
                if (otherProcess == null)
                {
                    appDuplication = AppDuplication.OtherUser;
                }
                else
                {
                    appDuplication = AppDuplication.Own;
                }
            }
            return appDuplication;
        }
    }
}
