/*
 * A TextBlock that holds a language-independent text key and reports changes to it through
 * INotifyPropertyChanged, so bindings or listeners can react when the key is replaced. The shown
 * code only stores the key and does not look up or set Text itself.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System;

namespace TelviTia.Controls
{
    /// <summary>
    /// Interaktionslogik für TranslateableTextBlock.xaml
    /// </summary>
    public partial class TranslateableTextBlock : TextBlock, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        public static readonly DependencyProperty TextKeyProperty = DependencyProperty.Register("TextKey", typeof(string), typeof(TranslateableTextBlock),
            new PropertyMetadata("", (d, e) => ((TranslateableTextBlock)d).NotifyPropertyChanged("TextKey")));

        public TranslateableTextBlock()
        {
            InitializeComponent();
        }

        public string TextKey
        {
            get
            {
                return (string)GetValue(TextKeyProperty);
            }
            set
            {
                // Null or empty keys are rejected with an exception, so once a key is set it can
                // only be replaced, never cleared.
                if(string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException("no language independent textkey given");
                }
                if(this.TextKey != value)
                {
                    // The property's change callback tells the listeners, for bindings and styles too.
                    SetValue(TextKeyProperty, value);
                }
            }
        }

        
    }
}
