/*
 * Code-behind for a user control whose constructor only loads its XAML-defined content.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace SelveLix.Console
{
    public partial class info : UserControl
    {
        public info()
        {
            InitializeComponent();
        }
    }
}
