/*
 * Tests the shared numeric up-down control and the popup dialogs on the headless Xamarin.Forms
 * that TestPhone starts. Each dialog answers through a task, which completes when a button is
 * clicked or when the popup is popped off the PopupNavigation stack. A popup that was just opened
 * is read as the last item of that stack.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PopupEssentials;
using PopupEssentials.Models;
using PopupEssentials.Pages;
using PopupEssentials.Settings;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using XFNumericUpDownEntry;
using XFNumericUpDownEntry.Shared;
using Xunit;

namespace ixvaTec.Tests
{
    public class SharedPartsTests
    {
        /// <summary>
        /// Touching TestPhone runs its static constructor once per run, so the app is installed and
        /// Forms is initialised before this class's first test.
        /// </summary>
        public SharedPartsTests() => TestPhone.Init();

        static void Tap(View view)
        {
            // Fires every tap recognizer the view has; a view with no TapGestureRecognizer is left
            // untouched.
            foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>())
                tap.SendTapped(view);
        }

        [Fact]
        public void NumericUpDownSteps_StayWithinMinAndMax()
        {
            var upDown = new NumericUpDownEntry { MinValue = 0, MaxValue = 2, IsDouble = false, Value = "1" };
            var entry = upDown.FindByName<CustomEntry>("numericEntry");
            var plus = upDown.FindByName<View>("btnAdd");
            var minus = upDown.FindByName<View>("btnMinus");

            Tap(plus);
            Assert.Equal("2", upDown.Value);
            Assert.Equal("2", entry.Text);
            // At MaxValue 2 a further plus leaves the text at 2, just as the third minus below
            // stays at MinValue 0.
            Tap(plus);
            Assert.Equal("2", entry.Text);

            Tap(minus);
            Tap(minus);
            Assert.Equal("0", entry.Text);
            Tap(minus);
            Assert.Equal("0", entry.Text);

            // With IsDouble false a decimal text is refused, and the entry falls back to its last
            // value, 0.
            entry.Text = "1.5";
            Assert.Equal("0", entry.Text);
        }

        static PromptStringPopupPage OpenPrompt(out Task<string> answer)
        {
            answer = PromptDialogs.ShowAsync<string>("Name", "Cancel", "OK", new PromptSettings());
            return Assert.IsType<PromptStringPopupPage>(PopupNavigation.Instance.PopupStack.Last());
        }

        [Fact]
        public async Task Prompt_ReturnsTheTextOnSave_AndNothingOnCancel()
        {
            var page = OpenPrompt(out var answer);
            page.FindByName<Entry>("EntryInput").Text = "Leg day";
            page.FindByName<Button>("BtnSave").SendClicked();
            Assert.Equal("Leg day", await answer);

            page = OpenPrompt(out answer);
            page.FindByName<Entry>("EntryInput").Text = "ignored";
            page.FindByName<Button>("BtnCancel").SendClicked();
            // Cancel completes the task with an empty string, not null, even though text was
            // typed.
            Assert.Equal("", await answer);
            Assert.Empty(PopupNavigation.Instance.PopupStack);
        }

        [Fact]
        public async Task ActionSheet_DismissedWithoutAChoice_AnswersNull()
        {
            var answer = PromptDialogs.DisplayActionSheet(new List<Actions> { new Actions { Name = "Remove" } });
            Assert.IsType<ActionSheetPopupPage>(PopupNavigation.Instance.PopupStack.Last());
            // A tap on the dimmed background closes the sheet.
            await PopupNavigation.Instance.PopAsync();
            // The 5 s delay bounds the wait, so a sheet that never answers fails the test instead
            // of hanging it.
            Assert.Same(answer, await Task.WhenAny(answer, Task.Delay(5000)));
            Assert.Null(await answer);
        }
    }
}
