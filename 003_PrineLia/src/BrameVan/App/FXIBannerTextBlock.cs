/*
 * Exposes a non-public instance property named LineCount from TextBlock through reflection, and
 * raises PropertyChanged for it when the control loads and on every size change, so that bindings
 * read the value again. Subscribers live in a private delegate field, which the custom event
 * accessors update atomically. NotifyPropertyChanged invokes that field directly.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Telerik.Windows.Controls;

namespace BrameVan.App
{
    public class FXIBannerTextBlock : TextBlock, INotifyPropertyChanged
    {
        public const string LineCountPropertyName = "LineCount";
        private PropertyChangedEventHandler PropertyChanged_ = null;
        /// <summary>
        /// Public is absent, so GetProperties returns only non-public instance properties.
        /// </summary>
        private BindingFlags Flags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetProperty;

        public FXIBannerTextBlock()
        {
            Loaded += OnLoaded;
            SizeChanged += OnFXIBannerTextBlockSizeChanged;
        }

        public int LineCount
        {
            get
            {
                // The reflection lookup runs again on every read, and the result is unboxed to
                // int.
                var propertyInfo = GetPrivatePropertyInfo(typeof(TextBlock), LineCountPropertyName);
                return (int)propertyInfo.GetValue(this);
            }
        }

        public new event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler original_;
                PropertyChangedEventHandler newValue_;
                PropertyChangedEventHandler current_ = PropertyChanged_;

                // Combines the handler with a snapshot and publishes the result only if the field
                // still holds that snapshot; otherwise it retries with the newer value, so
                // concurrent adds are not lost.
                do
                {
                    original_ = current_;
                    newValue_ = (PropertyChangedEventHandler)Delegate.Combine(original_, value);
                    current_ = Interlocked.CompareExchange(ref PropertyChanged_, newValue_, original_);
                }
                while (current_ != original_);
            }
            remove
            {
                PropertyChangedEventHandler original_;
                PropertyChangedEventHandler newValue_;
                PropertyChangedEventHandler current_ = PropertyChanged_;

                // Uses the same retry loop for removal; removing a handler that was never added
                // leaves the list unchanged.
                do
                {
                    original_ = current_;
                    newValue_ = (PropertyChangedEventHandler)Delegate.Remove(original_, value);
                    current_ = Interlocked.CompareExchange(ref PropertyChanged_, newValue_, original_);
                }
                while (current_ != original_);
            }
        }

        public void NotifyPropertyChanged(string propertyName = null)
        {
            if (PropertyChanged_ != null)
            {
                PropertyChangedEventArgs args = new PropertyChangedEventArgs(propertyName);
                PropertyChanged_(this, args);
            }
        }

        private void OnFXIBannerTextBlockSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // A new width can rewrap the text and so change the line count.
            NotifyPropertyChanged(LineCountPropertyName);
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            NotifyPropertyChanged(LineCountPropertyName);
        }

        private PropertyInfo GetPrivatePropertyInfo(Type type, string propertyName)
        {
            PropertyInfo[] properties = type.GetProperties(Flags);
            // Yields null when no property has that name.
            return properties.FirstOrDefault(propInfo => propInfo.Name == propertyName);
        }
    }
}
