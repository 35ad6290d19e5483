/*
 * Makes a toolbar item's visibility bindable by adding the item to, or removing it from, its
 * parent page's toolbar list. A change to IsVisible and the item gaining a parent both run the
 * same handler. The handler does nothing until a parent exists, then queues the list change on the
 * main thread.
 */
using System;
using System.Collections.Generic;
using Fitness.Shared.Components;
using Xamarin.Forms;

namespace ixvaTec.Helpers.Controls
{
    public class ToolBarItemBindable : ToolbarItem
    {
        public ToolBarItemBindable()
        {
            InitVisibility();
            // Re-applies the stored value once the item is placed on a page, because changes made
            // before then were skipped.
            PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "Parent")
                {
                    InitVisibility();
                }
            };
        }

        // For the init value to be set
        private void InitVisibility()
        {
            // Passes true as the old value only for error reporting; the handler acts on newValue
            // alone.
            OnIsVisibleChanged(this, true, IsVisible);
        }

        public bool IsVisible
        {
            get { return (bool)GetValue(IsVisibleProperty); }
            set { SetValue(IsVisibleProperty, value); }
        }

        /// <summary>
        /// Defaults to true, so an item with no binding is shown once it is attached.
        /// </summary>
        public static BindableProperty IsVisibleProperty = BindableProperty.Create("IsVisible",
            typeof(bool),
            typeof(ToolBarItemBindable),
            true,
            BindingMode.OneWay,
            propertyChanged: OnIsVisibleChanged);

        private static void OnIsVisibleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            try
            {
                var itemToChange = bindable as ToolBarItemBindable;
                // Items not yet on a page are skipped; the stored value is applied when the item
                // is attached.
                if (itemToChange != null && itemToChange.Parent == null)
                {
                    return;
                }

                var ToolBarItems = ((Page)itemToChange.Parent).ToolbarItems;

                if (ToolBarItems == null)
                {
                    ToolBarItems = new List<ToolbarItem>();
                }
                if (newValue is bool)
                {
                    bool value = (bool)newValue;

                    // The Contains checks keep the item from being added twice or removed when
                    // absent; setting true twice adds it only once.
                    if (value && !ToolBarItems.Contains(itemToChange))
                    {
                        Device.BeginInvokeOnMainThread(delegate ()
                        {
                            ToolBarItems.Add(itemToChange);
                        });
                    }
                    else if (!value && ToolBarItems.Contains(itemToChange))
                    {
                        Device.BeginInvokeOnMainThread(delegate ()
                        {
                            ToolBarItems.Remove(itemToChange);
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                // On any exception, both values and the item are reported instead of rethrown.
                ex.Report($"newvalue:{newValue}, oldvalue:{oldValue}", bindable);
            }
        }
    }
}
