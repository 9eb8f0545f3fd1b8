/*
 * Hooks installer events so that, after installation, a batch file in the folder named by the Path
 * value under the StudyHyzw key of HKEY_CLASSES_ROOT is started, and after uninstallation that
 * folder is removed recursively. Both handlers read the same registry value and do nothing if the
 * key is absent.
 */
using System;
using System.ComponentModel;
using System.Configuration.Install;
using Microsoft.Win32;
using System.Diagnostics;
using System.IO;
namespace InstallComponent
{
    /// <summary>
    /// RunInstaller(true) lets installer tools such as InstallUtil discover and run this class.
    /// </summary>
    [RunInstaller(true)]
    public class MyInstaller : Installer
    {
        private IContainer components = null;

        public MyInstaller()
        {
            InitializeComponent();
            AfterInstall += new InstallEventHandler(MyInstaller_AfterInstall);
            AfterUninstall += new InstallEventHandler(MyInstaller_AfterUninstall);
        }
        protected void MyInstaller_AfterInstall(object sender, InstallEventArgs e)
        {
            using (RegistryKey key = Registry.ClassesRoot.OpenSubKey("StudyHyzw", true))
            if (key != null)
            {
                String path = key.GetValue("Path").ToString();

                // Plain concatenation, so Path must end with a separator: C:\App\ gives
                // C:\App\控件注册.bat, while C:\App would give C:\App控件注册.bat.
                path += "控件注册.bat";

                // Process.Start returns without waiting for the batch file to finish.
                Process.Start(path);
            }
        }

        protected void MyInstaller_AfterUninstall(object sender, InstallEventArgs e)
        {
            using (RegistryKey key = Registry.ClassesRoot.OpenSubKey("StudyHyzw", true))
            if (key != null)
            {
                DeleteFolder(key.GetValue("Path").ToString());
            }
        }

        /// <summary>
        /// Deletes files one by one, recurses into subdirectories, then deletes the directory
        /// itself; failures on individual deletes are swallowed so one locked file does not stop
        /// the rest.
        /// </summary>
        protected void DeleteFolder(string dir)
        {
            
            if (Directory.Exists(dir))
            {
             

                    string[] files = Directory.GetFileSystemEntries(dir); 
                    foreach (string file in files)
                    {
                        if (File.Exists(file))
                        {
                            try
                            {

                                File.Delete(file);
                            }
                            catch 
                            {

                            }
                        }
                        else
                        {
                            DeleteFolder(file); 
                        }


                
                    }

                    try
                    {

                        // Recursive delete clears anything the loop above left behind.
                        Directory.Delete(dir, true);
                        


                  }
                  catch
                  {

                  }
                

               


            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
        }

    }
}
