/*
 * Builds, in code, the view for one contact: a vertical stack with a name label followed by two
 * rows, one for a phone number and one for a mobile number, each pairing the number with an icon
 * label. Every element is bound by property name with no explicit source, so the text, the row
 * visibility and the actions all come from whatever BindingContext the returned layout receives.
 * The two rows are built by the same steps and differ only in the property names they bind to.
 * Styles are read from the running application's resources, so the method works only once
 * Application.Current exists and its resources hold "ContentDetailStyle".
 */
using System.Collections.Generic;
using Infrastructure.Shared.Enums;
using StaffApp.Core.Custom;
using StaffApp.Core.Definitions;
using StaffApp.Core.Services;
using StaffApp.Core.ViewModels;
using StaffApp.Core.ViewModels.SchedulingManagement;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StaffApp.Core.Views
{
    public partial class PlanningDetailTwoColumn : ContentView
    {
        private sealed partial class ContactDetailsTemplate
        {
            /// <summary>
            /// Creates a fresh layout tree on each call and returns it typed as object; nothing is
            /// cached, so each caller gets its own set of views.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // Spacing is zero, so the gaps between rows come from this top padding and from
                // the bottom padding of each number grid.
                var mainLayout = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    HorizontalOptions = LayoutOptions.Fill,
                    Padding = new Thickness(0,5,0,0),
                    Spacing = 0,
                    Margin = 0,
                };

                Label displayname = new Label();
                displayname.SetBinding(Label.TextProperty, new Binding("DisplayName"));
                // The ResourceDictionary indexer throws when a key is missing, so a missing
                // ContentDetailStyle stops the whole template, not just this label.
                displayname.Style = (Style)Application.Current.Resources["ContentDetailStyle"];

                mainLayout.Children.Add(displayname);

                // The star column gets what is left after the two fixed columns and the grid's
                // default column spacing; in a 300-wide row that is 300 - 20 - 30 - 2 × 6 = 238
                // for the number. The third column holds no child and only reserves space at the
                // right edge.
                View phoneContent = new Grid
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(0),
                    Padding = new Thickness(0, 0, 0, 5),
                    RowDefinitions =
                    {
                        new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto"), },
                    },
                    ColumnDefinitions =
                    {
                    new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") },
                    new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("20") },
                    new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("30") },
                    }
                };
                // When HasPhone is false the whole row is hidden and the stack lays out as if it
                // were absent, so neither a blank row nor its padding remains.
                phoneContent.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasPhone"));

                Label phoneLabel = new Label();
                phoneLabel.SetValue(Grid.RowProperty, 0);
                phoneLabel.SetValue(Grid.ColumnProperty, 0);
                phoneLabel.SetBinding(Label.TextProperty, new Binding("Phone"));
                phoneLabel.Style = (Style)Application.Current.Resources["ContentDetailStyle"];
                ((Grid)phoneContent).Children.Add(phoneLabel);

                // The icon goes in the 20-wide column. It fills the cell in both directions with
                // centred text, so the label covers the whole cell and its glyph sits in the
                // middle.
                ActionLabel callPhoneLabel = new ActionLabel();
                callPhoneLabel.SetValue(Grid.RowProperty, 0);
                callPhoneLabel.SetValue(Grid.ColumnProperty, 1);
                callPhoneLabel.SetValue(Grid.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
                callPhoneLabel.SetValue(Grid.VerticalOptionsProperty, LayoutOptions.FillAndExpand);
                // These converters parse the same invariant strings that XAML markup would use, so
                // each value equals its markup form.
                callPhoneLabel.SetValue(Label.HorizontalTextAlignmentProperty, new TextAlignmentConverter().ConvertFromInvariantString("Center"));
                callPhoneLabel.SetValue(Label.VerticalTextAlignmentProperty, new TextAlignmentConverter().ConvertFromInvariantString("Center"));
                callPhoneLabel.SetValue(Label.TextProperty, "\uf095");
                callPhoneLabel.SetValue(Label.FontSizeProperty, new FontSizeConverter().ConvertFromInvariantString("20"));
                callPhoneLabel.SetValue(Label.TextColorProperty, Color.FromRgba(59, 181, 234, 255));
                callPhoneLabel.SetValue(Label.FontAttributesProperty, new FontAttributesConverter().ConvertFromInvariantString("Bold"));
                // Action is bound rather than set, so its value comes from the bound item's
                // CallPhone member and follows that item when the context changes.
                callPhoneLabel.SetBinding(ActionLabel.ActionProperty, new Binding("CallPhone"));
                // The cast to string picks the OnPlatform entry for the platform the app is
                // running on. Only iOS and Android have entries, so on any other platform the
                // value falls back to the unset default.
                callPhoneLabel.SetValue(Label.FontFamilyProperty, (string)new OnPlatform<string>()
                {
                    Platforms =
                    {
                        new On {
                            // iOS is given a family name alone, while the Android value carries a
                            // font file name and a family name separated by '#', the form that
                            // platform's lookup takes.
                            Platform = new List<string> { "iOS" },
                            Value = "Font Awesome 5 Free"
                        },
                        new On {
                            Platform = new List<string> { "Android" },
                            Value = "Font Awesome 5 Free-Solid-900.otf#Font Awesome 5 Free Solid"
                        }
                    }
                });
                ((Grid)phoneContent).Children.Add(callPhoneLabel);

                mainLayout.Children.Add(phoneContent);

                // Built by the same steps as the phone row above. Only the bound names differ, so
                // a layout change to one row must be repeated in the other.
                View mobileContent = new Grid
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(0),
                    Padding = new Thickness(0, 0, 0, 5),
                    RowDefinitions =
                    {
                        new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto"), },
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") },
                        new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("20") },
                        new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("30") },
                    }
                };
                // A contact with both numbers shows both rows. A contact with neither shows only
                // the name label.
                mobileContent.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasMobilePhone"));

                Label mobilePhoneLabel = new Label();
                mobilePhoneLabel.SetValue(Grid.RowProperty, 0);
                mobilePhoneLabel.SetValue(Grid.ColumnProperty, 0);
                mobilePhoneLabel.SetBinding(Label.TextProperty, new Binding("MobilePhone"));
                mobilePhoneLabel.Style = (Style)Application.Current.Resources["ContentDetailStyle"];
                ((Grid)mobileContent).Children.Add(mobilePhoneLabel);

                ActionLabel callMobilePhoneLabel = new ActionLabel();
                callMobilePhoneLabel.SetValue(Grid.RowProperty, 0);
                callMobilePhoneLabel.SetValue(Grid.ColumnProperty, 1);
                callMobilePhoneLabel.SetValue(Grid.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
                callMobilePhoneLabel.SetValue(Grid.VerticalOptionsProperty, LayoutOptions.FillAndExpand);
                callMobilePhoneLabel.SetValue(Label.HorizontalTextAlignmentProperty, new TextAlignmentConverter().ConvertFromInvariantString("Center"));
                callMobilePhoneLabel.SetValue(Label.VerticalTextAlignmentProperty, new TextAlignmentConverter().ConvertFromInvariantString("Center"));
                callMobilePhoneLabel.SetValue(Label.TextProperty, "\uf095");
                callMobilePhoneLabel.SetValue(Label.FontSizeProperty, new FontSizeConverter().ConvertFromInvariantString("20"));
                callMobilePhoneLabel.SetValue(Label.TextColorProperty, Color.FromRgba(59, 181, 234, 255));
                callMobilePhoneLabel.SetValue(Label.FontAttributesProperty, new FontAttributesConverter().ConvertFromInvariantString("Bold"));
                // Bound to CallMobilePhone rather than CallPhone, so each icon takes its value
                // from its own number's member.
                callMobilePhoneLabel.SetBinding(ActionLabel.ActionProperty, new Binding("CallMobilePhone"));
                callMobilePhoneLabel.SetValue(Label.FontFamilyProperty, (string)new OnPlatform<string>()
                {
                    Platforms =
                    {
                        new On {
                            Platform = new List<string> { "iOS" },
                            Value = "Font Awesome 5 Free"
                        },
                        new On {
                            Platform = new List<string> { "Android" },
                            Value = "Font Awesome 5 Free-Solid-900.otf#Font Awesome 5 Free Solid"
                        }
                    }
                });
                ((Grid)mobileContent).Children.Add(callMobilePhoneLabel);

                mainLayout.Children.Add(mobileContent);

                // The caller supplies the binding context. Until it does, no bound value is
                // applied, so the labels stay empty and both rows keep IsVisible at its default of
                // true.
                return mainLayout;
            }
        }
    }
}
