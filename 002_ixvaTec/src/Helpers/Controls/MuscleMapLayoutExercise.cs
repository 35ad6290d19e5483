using Xamarin.Forms;

using System;
using Fitness.Shared.Database.Model;
using System.Linq;
using Fitness.Shared.Components;
using FFImageLoading.Forms;
using FFImageLoading.Cache;

namespace ixvaTec.Helpers.Controls
{
    /// <summary>
    /// Custom Xamarin.Forms.ContentView. This creates a view that displays a man with colors over the muscle when necasary.
    /// </summary>
    public class MuscleMapLayoutExercise : ContentView
    {
        /// <summary>
        /// Only the Exercise instance is watched: changing its muscle lists in place does not
        /// redraw until a new Exercise is assigned.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create("ItemsSource", typeof(Exercise), typeof(MuscleMapLayoutExercise), null, BindingMode.OneWay, null, ItemsChanged);

        /// <summary>
        /// MainHeight and MainWidth are read only inside SetUi, so changing them alone does not
        /// resize an already built map.
        /// </summary>
        public static readonly BindableProperty MainHeightProperty = BindableProperty.Create("MainHeight", typeof(double), typeof(MuscleMapLayoutExercise), (Device.Idiom == TargetIdiom.Tablet ? 148d : Device.Idiom == TargetIdiom.Desktop ? 222d : 100d), BindingMode.OneWay);
        public static readonly BindableProperty MainWidthProperty = BindableProperty.Create("MainWidth", typeof(double), typeof(MuscleMapLayoutExercise), (Device.Idiom == TargetIdiom.Tablet ? 74d : Device.Idiom == TargetIdiom.Desktop ? 111d : 60d), BindingMode.OneWay);
        private IDisposable _collectionChangedHandle;
        private AbsoluteLayout absoluteLayoutFront;
        private AbsoluteLayout absoluteLayoutBack;
        private Grid mainSL;

        /// <summary>
        /// The item source being passed which will determine if we need to color the muscle map or not
        /// </summary>
        public Exercise ItemsSource
        {
            get => (Exercise)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        /// <summary>
        /// The main hight in pixels of the view
        /// </summary>
        public double MainHeight
        {
            get => ((double)GetValue(MainHeightProperty));
            set => SetValue(MainHeightProperty, value);
        }

        /// <summary>
        /// Main width in pixels of the view.
        /// </summary>
        public double MainWidth
        {
            get => ((double)GetValue(MainWidthProperty));
            set => SetValue(MainWidthProperty, value);
        }

        /// <summary>
        /// Every new Exercise rebuilds the whole view, replacing both layouts rather than updating
        /// them.
        /// </summary>
        private static void ItemsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            //we need to set ourselfs up to recieve the changed event. 
            var sl = (bindable as MuscleMapLayoutExercise);
            // Report does not stop execution, so a null sl still reaches the dereference below and
            // throws.
            if(sl == null)
            {
                //this should never happen.
                ExceptionComponent.Report(null, "MuscleMapLayout Error", "Invalid bindable object passed to MuscleMapLayout::ItemsChanged expected a MuscleMapLayout<T> received a " + bindable.GetType().Name, Severity.Critical);
            }

            
            // No code shown here ever assigns this handle, so in practice the dispose is skipped.
            if (sl._collectionChangedHandle != null)
            {
                sl._collectionChangedHandle.Dispose();
            }

            sl.SetUi();
        }

        /// <summary>
        /// Builds the front and back muscle maps using the MainHeight and MainWidth values for the size of the layouts.
        /// </summary>
        protected void SetUi()
        {
            // Snapshots the bindable values once so every layout and image in this build uses the
            // same size.
            var MainHeight = this.MainHeight;
            var MainWidth = this.MainWidth;

            try
            {
                //now we are going to create a grid which will contain the front layout and the back layout.
                mainSL = new Grid
                {
                    BackgroundColor = Color.Transparent

                };
                // Two equal star columns: front outline on the left, back outline on the right.
                mainSL.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                mainSL.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                //we need to create the 2 different absolutelayouts
                absoluteLayoutFront = new AbsoluteLayout
                {
                    HeightRequest = MainHeight,
                    WidthRequest = MainWidth,
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                };

                absoluteLayoutBack = new AbsoluteLayout
                {
                    HeightRequest = MainHeight,
                    WidthRequest = MainWidth,
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                };

                //we also need to create a style for the main image as well as all styles.
                Style imageStyle = new Style(typeof(CachedImage))
                {
                    Setters = {
                        new Setter{Property=VisualElement.HeightRequestProperty,Value=MainHeight },
                        new Setter{Property=VisualElement.WidthRequestProperty,Value=MainWidth },
                        new Setter{Property=View.HorizontalOptionsProperty,Value= LayoutOptions.Center },
                        new Setter{Property=View.VerticalOptionsProperty,Value= LayoutOptions.Center },
                    }
                };

                // Base outlines go in first; AbsoluteLayout draws later children on top, so the
                // muscle overlays must follow them.
                AddImage(imageStyle, "muscular_system_front.png", true);//add the base images
                AddImage(imageStyle,"muscular_system_back.png", false);//add the base images

                // With no Exercise the front outline is added a second time on top of itself, and
                // the back shows only its base image.
                if (ItemsSource != null)//first we check to see if we have a workout we are wanting to modify the images for.
                {
                    if(ItemsSource.Muscles != null && ItemsSource.Muscles.Count>0)
                    {
                        // Distinct keeps one overlay per muscle object, but only drops duplicates
                        // by reference unless the model overrides equality.
                        foreach (var muscle in ItemsSource.Muscles.Distinct())
                        {
                            // A muscle with no is_front value is treated as a back muscle.
                            if (muscle.is_front.HasValue)
                            {
                              if(  muscle.is_front.Value)
                              {
                                    // The file name is built from the muscle id, so an id of 5
                                    // loads "muscle_main_5.png"; a missing file just shows
                                    // nothing.
                                    AddImage(imageStyle, "muscle_main_" + muscle.id + ".png", true);
                                }
                              else
                              {
                                    AddImage(imageStyle, "muscle_main_" + muscle.id + ".png", false);
                                }
                            }
                            else
                            {
                                AddImage(imageStyle, "muscle_main_" + muscle.id + ".png", false);
                            }
                        }
                    }
                    // Secondary overlays are added after the main ones, so where a muscle is in
                    // both lists its secondary image draws on top.
                    if (ItemsSource.SecondaryMuscles != null && ItemsSource.SecondaryMuscles.Count > 0)
                    {
                        foreach (var muscle in ItemsSource?.SecondaryMuscles?.Distinct())
                        {
                            if (muscle.is_front.HasValue)
                            {
                                if (muscle.is_front.Value)
                                {
                                    AddImage(imageStyle, "muscle_sec_" + muscle.id + ".png", true);
                                }
                                else
                                {
                                    AddImage(imageStyle, "muscle_sec_" + muscle.id + ".png", false);
                                }
                            }
                            else
                            {
                                AddImage(imageStyle, "muscle_sec_" + muscle.id + ".png", false);
                            }
                        }
                    }
                    
                }
                else//this is if we are only using the map as a inactive map
                {
                    AddImage(imageStyle, "muscular_system_front.png", true);
                }

                //now we add the absolute layouts to the grid.

                mainSL.Children.Add(absoluteLayoutFront, 0, 0);
                // Both layouts share row 0, putting the two outlines side by side.
                mainSL.Children.Add(absoluteLayoutBack, 1, 0);

               
            }
            catch (Exception e)
            {
                //if for whatever reason this fails we should not crash, instead we should just have the layout be not workign and report the error.
                ExceptionComponent.Report(e, "Exercise map failed", ItemsSource, Severity.Critical);
            }

          
            // Runs even after a failure, so the view shows whatever was built before the
            // exception, or a grid with no layouts if it failed early.
            Content = mainSL;
        }

        /// <summary>
        /// Every image fills its layout with the same bounds and aspect, so overlays line up
        /// exactly with the base outline only if all source images share the same canvas size.
        /// </summary>
        private void AddImage(Style imageStyle, string path, bool isFront)
        {
            if (isFront)
            {
                // Memory-only caching with a zero duration keeps each image out of the disk cache.
                var image = new CachedImage
                {
                    CacheType = CacheType.Memory,
                    DownsampleToViewSize = true,
                    CacheDuration = TimeSpan.FromDays(0),
                    Source = ImageSource.FromFile(path),
                    Style = imageStyle,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Aspect = Aspect.AspectFit
                };
                // Proportional bounds centred at 0.5,0.5 with width and height 1 stretch the image
                // over the whole layout.
                AbsoluteLayout.SetLayoutBounds(image, new Rectangle(0.5, 0.5, 1, 1));
                AbsoluteLayout.SetLayoutFlags(image, AbsoluteLayoutFlags.All);
                absoluteLayoutFront.Children.Add(image);
            }
            else
            {
                var image = new CachedImage
                {
                    CacheType = CacheType.Memory,
                    DownsampleToViewSize = true,
                    CacheDuration = TimeSpan.FromDays(0),
                    Source = ImageSource.FromFile(path),
                    Style = imageStyle,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Aspect = Aspect.AspectFit
                };
                AbsoluteLayout.SetLayoutBounds(image, new Rectangle(0.5, 0.5, 1, 1));
                AbsoluteLayout.SetLayoutFlags(image, AbsoluteLayoutFlags.All);
                absoluteLayoutBack.Children.Add(image);
            }
        }
    }
}
