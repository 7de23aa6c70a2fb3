using System;
using System.Linq.Expressions;
using Assets.Scripts.View;
using I2.Loc;
using State;

namespace View
{
	/// <summary>
	/// The language list over the settings screen: one row a language of the terms file. A row
	/// switches the language, keeps it in the save and reopens the settings with its texts.
	/// </summary>
	public class LanguageSelectViewHandler : MyViewHandler<LanguageSelectViewHandler>
	{
		protected override Expression<Func<object>> propertyExpression
		{
			get { return () => SettingsView.IsLanguageSelect; }
		}

		public override int ZOrder
		{
			get { return 1; }
		}

		public override bool OnBackButton()
		{
			Close();
			return true;
		}

		public override void Open()
		{
			base.Open();
			binding.Clear(() => LanguageSelectView.Languages);
			foreach (var language in LocalizationManager.GetAllLanguages())
			{
				var name = language;
				binding.AddItem(() => LanguageSelectView.Languages, new LanguageItem {Text = name, Flag = name, Click = () => Select(name)});
			}
		}

		private void Select(string language)
		{
			LocalizationManager.CurrentLanguage = language;
			save.Language = language;
			StateHolder.Instance.SaveGame();
			Close();
			Views.Get<SettingsViewHandler>().Open();
		}

		private class LanguageSelectView
		{
			public static object Languages;
		}

		private class LanguageItem
		{
			public string Text;
			public string Flag;
			public Action Click;
		}
	}
}
