using flatHeroes;
using Xunit;
using Text = flatHeroes.LocalizationManager.FlatHeroesText;
using Language = flatHeroes.LocalizationManager.Language;

namespace Tests
{
	public class LanguagesTests
	{
		// The localization manager loads the translations data; each language reads its own column, a text with no
		// translation in a language reads the English one, and Arabic comes out reshaped for display.
		[Fact]
		public void TranslationsAreReadPerLanguageWithEnglishAsFallback()
		{
			new SaveGameManager().Init();
			LocalizationManager localization = new LocalizationManager();
			localization.Init();
			Assert.Equal("Options", localization.GetTranslatedText(Text.Options, Language.English).stringText);
			Assert.Equal("Opciones", localization.GetTranslatedText(Text.Options, Language.Spanish).stringText);
			Assert.Equal("Optionen", localization.GetTranslatedText(Text.Options, Language.German).stringText);
			Assert.Equal(localization.GetTranslatedText(Text.Coop, Language.English).stringText, localization.GetTranslatedText(Text.Coop, Language.Spanish).stringText);
			Assert.NotEqual("خيارات", localization.GetTranslatedText(Text.Options, Language.Arabic).stringText);
			Assert.Equal("خيارات", localization.GetTranslatedTextRaw(Text.Options, Language.Arabic).stringText);
		}
	}
}
