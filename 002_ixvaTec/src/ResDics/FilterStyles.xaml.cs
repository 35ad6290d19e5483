/*
 * Code-behind for a resource dictionary whose entries come from its paired XAML, compiled at build
 * time.
 */
using global::System;
using global::System.Collections.Generic;
using global::System.Linq;
using global::System.Threading.Tasks;
using global::Xamarin.Forms;
using global::Xamarin.Forms.Xaml;

namespace ixvaTec.ResDics
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class FilterStyles : ResourceDictionary
	{
		public FilterStyles()
		{
			// Fills this dictionary from the XAML markup.
			InitializeComponent();
		}
	}
}
