/*
 * Gives modal page models a command that pops the current page modally, with animation.
 */
using System;
using FreshMvvm;
using Xamarin.Forms;

namespace ixvaTec
{
    public class BaseModalPageModel:FreshBasePageModel
    {
		public virtual Command CloseCommand => new Command(async () =>
		{
			await CoreMethods.PopPageModel(true, true);
		});
    }
}
