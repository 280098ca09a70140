/*
 * Sets MainPage to a new MainPage on construction and keeps one static DataAccess shared by every
 * App instance.
 */
using AppMapDFv2.Data;
using System;
using System.IO;
using Xamarin.Forms;

namespace AppMapDFv2
{
    public partial class App : Application
    {
        static DataAccess database;

        public static DataAccess Database
        {
            get
            {
                // Opened lazily on first read, on AppMapDFv2.db3 in the local application data
                // folder.
                if (database == null)
                {
                    database = new DataAccess(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "AppMapDFv2.db3"));
                }
                return database;
            }
        }

        public App()
        {
            InitializeComponent();

            MainPage = new MainPage();
        }
    }
}
