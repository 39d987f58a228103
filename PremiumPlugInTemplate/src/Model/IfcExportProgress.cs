/*
 * Value-type snapshot of an export's progress; as a struct it is copied on each assignment, and a
 * default instance has IsVisible set to Visible.
 */
using System.Windows;
 
// ReSharper disable CheckNamespace

namespace PremiumPlugInTemplate.Model
{
    public struct IfcExportProgress
    {
        public int CurrentProgress { get; set; }

        public int NumberOfArticles { get; set; }

        public Visibility IsVisible { get; set; }

        public string ProgressMessage { get; set; }
    }
}
