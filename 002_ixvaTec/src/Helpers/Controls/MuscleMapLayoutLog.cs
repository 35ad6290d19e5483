/*
 * Draws a front and a back body outline side by side and stacks a muscle image over them for each
 * muscle used by the exercises bound to ItemsSource. Setting ItemsSource calls ItemsChanged, which
 * calls SetUi to rebuild the whole view. SetUi builds a two-column Grid with one AbsoluteLayout
 * per side, and AddImage fills each side with full-size, centered images drawn in the order added.
 * Muscles come from each item's exercise, or from a database lookup when that is null. A version
 * counter shared across SetUi calls lets a rebuild that was overtaken during a database await drop
 * out without replacing the content.
 */
using FFImageLoading.Forms;
using Fitness.Shared.Components;
using Fitness.Shared.Database.Akavache;
using Fitness.Shared.Database.Model;
using Fitness.Shared.Database.Model.Shared;
using ixvaTec.Database;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using FFImageLoading.Cache;
using System.Linq;

namespace ixvaTec.Helpers.Controls
{
    public class MuscleMapLayoutLog : ContentView
    {
        #region Fields

        /// <summary>
        /// One-way bindable property; each change of its value, including to null, rebuilds the
        /// view through ItemsChanged.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable<WorkoutExerciseBase>), typeof(MuscleMapLayoutLog), null, propertyChanged: ItemsChanged, defaultBindingMode: BindingMode.OneWay);

        public double MainHeight
        {
            get => (double)GetValue(MainHeightProperty);
            set => SetValue(MainHeightProperty, value);
        }
        /// <summary>
        /// Read only when SetUi builds the layouts and the image style, so changing it later has no
        /// effect until ItemsSource changes again. Defaults are 148 on tablet, 222 on desktop and
        /// 100 otherwise.
        /// </summary>
        public static readonly BindableProperty MainHeightProperty =
            BindableProperty.Create(nameof(MainHeight), typeof(double), typeof(MuscleMapLayoutLog), Device.Idiom == TargetIdiom.Tablet ? (double)148 : Device.Idiom == TargetIdiom.Desktop ? (double)222 : (double)100);

        public double MainWidth
        {
            get => (double)GetValue(MainWidthProperty);
            set => SetValue(MainWidthProperty, value);
        }
        /// <summary>
        /// Defaults to half the default height on tablet (74) and desktop (111), and to 60
        /// otherwise; like MainHeight it is read only during SetUi.
        /// </summary>
        public static readonly BindableProperty MainWidthProperty =
            BindableProperty.Create(nameof(MainWidth), typeof(double), typeof(MuscleMapLayoutLog), Device.Idiom == TargetIdiom.Tablet ? (double)74 : Device.Idiom == TargetIdiom.Desktop ? (double)111 : (double)60);

        #endregion Fields
        private IDisposable _collectionChangedHandle;

        #region Properties

        public IEnumerable<WorkoutExerciseBase> ItemsSource
        {
            get => (IEnumerable<WorkoutExerciseBase>)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);

        }


        private static void ItemsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // A bindable of any other type is reported and ignored, so nothing is rebuilt.
            if (!(bindable is MuscleMapLayoutLog muscleMap))
            {
                ExceptionComponent.Report(null, "MuscleMapLayout Error", "Invalid bindable object passed to MuscleMapLayout::ItemsChanged expected a MuscleMapLayout<T> received a " + bindable.GetType().Name);
                return;
            }
            if (muscleMap._collectionChangedHandle != null)
            {
                muscleMap._collectionChangedHandle.Dispose();
            }
            muscleMap.SetUi();
        }

        #endregion Properties

        #region Overriden methods

        /// <summary>
        /// Rebuilds the view from scratch on every call; as async void it cannot be awaited by
        /// callers, so errors surface only through the catch below.
        /// </summary>
        protected async void SetUi()
        {
            // Each call takes a new number; after the await, a mismatch means a later call has
            // started and this one stops.
            var version = ++_setUiVersion;
            this.mainSL = new Grid() { BackgroundColor = Color.Transparent };
            try
            {
                // Two equal columns: the front figure goes in column 0 and the back figure in
                // column 1.
                mainSL.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                mainSL.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

                this.absoluteLayoutFront = new AbsoluteLayout()
                {
                    HeightRequest = MainHeight,
                    WidthRequest = MainWidth,
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };

                this.absoluteLayoutBack = new AbsoluteLayout()
                {
                    HeightRequest = MainHeight,
                    WidthRequest = MainWidth,
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };

                // Every image gets the layout's size and is centered, so the muscle overlays line
                // up with the outline beneath them.
                var imageStyle = new Style(typeof(CachedImage))
                {
                    Setters = {
                        new Setter { Property = HeightRequestProperty, Value = MainHeight},
                        new Setter { Property = WidthRequestProperty, Value = MainWidth },
                        new Setter { Property = HorizontalOptionsProperty, Value = LayoutOptions.Center },
                        new Setter { Property = VerticalOptionsProperty, Value = LayoutOptions.Center }
                    }
                };

                // Outlines are added first so that muscle images added later draw above them.
                AddImage(imageStyle, "muscular_system_front.png", true);
                AddImage(imageStyle, "muscular_system_back.png", false);
                if (ItemsSource != null && ItemsSource.Any())
                {
                    List<string> setsFront = new List<string>();
                    List<string> setsBack = new List<string>();
                    foreach (WorkoutExerciseBase workoutExerciseBase in ItemsSource)
                    {
                        List<Muscle> musclesList = new List<Muscle>();
                        if (workoutExerciseBase.exercise == null)
                        {
                            // Each item without a loaded exercise costs one sequential database
                            // lookup; a null result or an exercise with no muscles leaves the list
                            // empty.
                            var dBase = new ixvaTecDB();
                            var exercise = await dBase.GetExerciseAsync(workoutExerciseBase.Exerciseid);
                            // Returning here skips setting Content, which leaves the view to
                            // whatever the newer call produces.
                            if (version != _setUiVersion)
                                return;
                            if (exercise != null )
                            {
                                // Count is a nullable int here; null does not compare as greater
                                // than 0, so missing Muscles are skipped.
                                var muscles = exercise?.Muscles?.Count;
                                if(muscles > 0)
                                {
                                    musclesList = exercise.Muscles;
                                }

                            }
                        }
                        else
                        {
                            musclesList = workoutExerciseBase.exercise.Muscles;
                        }
                        // musclesList is null when an attached exercise has null Muscles; the
                        // null-conditional check then skips it.
                        if (musclesList?.Count > 0)
                            foreach (var muscle in musclesList.Distinct())
                            {
                                // Any muscle whose is_front is not true is drawn on the back
                                // figure.
                                if (muscle.is_front == true)
                                {
                                    setsFront.Add(muscle.id.ToString());
                                }
                                else
                                {
                                    setsBack.Add(muscle.id.ToString());
                                }
                            }
                    }
                    // Ids are deduplicated as strings, so a muscle shared by several exercises is
                    // drawn once per side; for example, front ids 4, 4 and 7 give only
                    // muscle_main_4.png and muscle_main_7.png.
                    if (setsFront?.Count > 0)
                        foreach (var set in setsFront.Distinct())
                        {
                            AddImage(imageStyle, $"muscle_main_{set.ToString()}.png", true);
                        }
                    if (setsBack?.Count > 0)
                        foreach (var set in setsBack.Distinct())
                        {
                            AddImage(imageStyle, $"muscle_main_{set.ToString()}.png", false);
                        }
                }
                else
                {
                    // With no items, the front outline is added a second time over the first one,
                    // and the back figure shows only its outline.
                    AddImage(imageStyle, "muscular_system_front.png", true);
                }
                mainSL.Children.Add(this.absoluteLayoutFront, 0, 0);
                mainSL.Children.Add(this.absoluteLayoutBack, 1, 0);
            }
            catch (Exception ex)
            {
                // The error is reported with the current ItemsSource, and the grid, possibly only
                // partly built, is still shown below.
                ExceptionComponent.Report(ex, "ItemsSource:", ItemsSource);
            }

            // Reached only when the version check did not return; the new grid replaces the
            // previous content.
            this.Content = mainSL;
        }

        #endregion Overriden methods

        #region Private methods
        private AbsoluteLayout absoluteLayoutFront;
        private AbsoluteLayout absoluteLayoutBack;
        private Grid mainSL;
        /// <summary>
        /// Incremented by each SetUi call and compared after its await to detect a newer rebuild.
        /// </summary>
        private int _setUiVersion;
        /// <summary>
        /// Both branches build the same image and differ only in the target layout. Proportional
        /// bounds (0.5, 0.5, 1, 1) with all flags make each image fill its layout, centered, so all
        /// images on one side overlap, with later ones on top; caching is disabled and the bitmap
        /// is downsampled to the view size.
        /// </summary>
        private void AddImage(Style imageStyle, string path, bool isFront)
        {

            if (isFront == true)
            {
                var frontFrontImage = new CachedImage
                {
                    Style = imageStyle,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    CacheType = CacheType.None,
                    DownsampleToViewSize = true,
                    CacheDuration = TimeSpan.FromDays(0),
                    Source = ImageSource.FromFile(path),
                    Aspect = Aspect.AspectFit
                };
                AbsoluteLayout.SetLayoutBounds(frontFrontImage, new Rectangle(0.5, 0.5, 1, 1));
                AbsoluteLayout.SetLayoutFlags(frontFrontImage, AbsoluteLayoutFlags.All);

                this.absoluteLayoutFront.Children.Add(frontFrontImage);
            }
            else
            {
                var frontBackImage = new CachedImage
                {
                    Style = imageStyle,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    CacheType = CacheType.None,
                    DownsampleToViewSize = true,
                    CacheDuration = TimeSpan.FromDays(0),
                    Source = ImageSource.FromFile(path),
                    Aspect = Aspect.AspectFit
                };
                AbsoluteLayout.SetLayoutBounds(frontBackImage, new Rectangle(0.5, 0.5, 1, 1));
                AbsoluteLayout.SetLayoutFlags(frontBackImage, AbsoluteLayoutFlags.All);
                this.absoluteLayoutBack.Children.Add(frontBackImage);
            }
        }
        #endregion Private methods
    }
}
