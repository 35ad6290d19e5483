/*
 * Loads the onboarding page's XAML layout and reports any load failure through ExceptionComponent
 * instead of letting the constructor throw.
 */
using System;
using Fitness.Shared.Components;
using Fitness.Shared.Models;
using FreshMvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OnBoardingPage : ContentPage
    {
        public OnBoardingPage()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception e)
            {
                // The exception is not rethrown, so the page is still created but may be missing
                // some of its XAML content.
                ExceptionComponent.Report<object>(e, nameof(InitializeComponent));
            }
        }
    }
}
