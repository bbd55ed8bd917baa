/*
 * Loads every UI string for all supported languages from one text resource, looks strings up for
 * the current language with per-language scale, offset and menu font size, and animates registered
 * TextMesh objects when the language changes. Init must run first: it publishes the singleton,
 * fills the GameText table through InitTranslations and InitTranslation, and picks the starting
 * language from Steam and the saved options. Lookups copy the stored TranslatedText, apply Arabic
 * shaping and a rich-text size tag, and return the copy. GenerateChangeAllTextMeshesLanguage uses
 * the registered meshes and their ids and parameters to build a parallel fade-and-resize action.
 */
using System;
using System.IO;
using System.Globalization;
using UnityEngine;
using lemon;
using ArabicSupport;
using Steamworks;
using System.Collections.Generic;
using flatHeroes;

namespace flatHeroes
{
	public class LocalizationManager
	{
		/// <summary>
		/// Identifies every translatable string; InitTranslations matches file lines to these
		/// values in declaration order, so the file's keys must follow this order, and Count sizes
		/// the GameText table.
		/// </summary>
		public enum FlatHeroesText
		{
			LanguageItself = 0,

			// PLAY MODES
			Waves,
			Campaign,
			Survival,
			SurvivalMix,
			SurvivalVertical,
			SurvivalPhases,
			SurvivalSolo,
			SurvivalSteep,
			SurvivalArrows,
			SurvivalUltimate,
			SurvivalDaily,
			SurvivalTwitch,
			Versus,
			Battle,
			Zones,
			Runner,
			Catch,
			Party,

			// SELECT MODE SCREEN
			Exit,
			Small,
			Medium,
			Big,
			WorldX,
			NormalWorlds,
			HeroesWorlds,
			Coop,
			Next,
			Back,
			SetupControllers,

			// IN GAME COMMANDS
			BossFight,
			PressXToContinue,
			Continue,
			SkipLevel,
			Retry,
			Restart,
			NextRound,
			Menu,

			// BOTTOM BAR MENU
			Ready,
			AI,
			AddAI,
			ClearAI,
			ClearScores,
			Teams,
			MatchScores,
			WorldXComplete,
			AlmostComplete,

			// OPTIONS MENU
			Options,
			LockPalette,
			MusicVolume,
			SfxVolume,
			Vibration,
			Screenshake,
			Resolution,
			FullScreen,
			LeaderboardId,
			TwitchChannel,
			Language,
			ConnectGamepad,
			PlayWithGamepadTitle,
			PlayWithGamepadMessage,

			// RESULTS OVERLAY
			QuickMatch,
			Rematch,

			// LIMITED ACCESS WORLDS
			Yes,
			No,
			Locked,
			New,
			NewPaletteUnlocked,
			NewSpecialPaletteUnlocked,
			NewHeroesWorldUnlocked,
			NewModeUnlocked,

			ViewHighscores,
			Tweet,
			Reconnect,
			ChallengeAgain,
			Leaderboards,
			OK,

			// INGAME COMMUNITY
			Tweeting,
			TweetPosted,
			WorldwideRank,
			NewHighScore,
			LowScore,
			TweetHighScore1,
			TweetHighScore2,
			TweetHighScore3,
			TweetHighScore4,
			TweetHighScore5,
			TweetTwitch,
			Loading,
			Unavailable,

			// SURVIVAL 1 PLAYER
			SurvivalOnePlayer,
			SurvivalNumPlayers,
			SurvivalCurrency,
			SuvivalFirstPlaceMessage,
			SurvivalRankMessage,
			SurvivalToFirstMessage,

			PreviousWinner,


			// TRANSLATIONS

			// PALETTES
			PalettePrototype5,	
			PaletteNeonPunk,
			PaletteChik,
			PaletteThe80s,
			PaletteNeat,
			PaletteSoftCold,
			PaletteVintage,
			PalettePlayTime,
			PaletteFastFlow,
			PaletteTropical,
			PaletteYumi,
			PaletteAprils1s,
			PaletteImperial,
			PaletteWinter,
			PaletteMinimal,
			PaletteThe90s,
			PaletteBlackAndWhite,
			PaletteHotLine,
			PaletteThisBoy,
			PaletteHappyPixels,
			PaletteFlat,
			PaletteSoloKatana,
			PaletteSuperHOT,
			PaletteSteampunk,
			
			// CREDITS
			Credits,
			By,
			MusicBy,
			PublishedBy,
			SpecialThanks,
			ThankYouForPlaying,

			Count
		};

		public delegate void VoidDelegateTextMesh( TextMesh value );

		/// <summary>
		/// One language's version of a string; scale and offset come from the optional $-separated
		/// values in the file and default to 1 and 0.
		/// </summary>
		public class TranslatedText
		{	
			public string stringText;
			public float scale;
			public float offset;
			public TranslatedText( string text, float scale, float offset )
			{
				stringText = text;
				this.scale = scale;
				this.offset = offset;
			}
			
		}
		
		/// <summary>
		/// Holds one string id's translations in an array indexed by the Language value, with one
		/// slot per language up to Count.
		/// </summary>
		private class GameText
		{
			private TranslatedText[] m_translations;
			private FlatHeroesText m_id;
			
			public GameText(FlatHeroesText textId)
			{
				m_id = textId;
				m_translations = new TranslatedText[(int)Language.Count];
			}
			
			public void SetTranslation( Language language, TranslatedText translatedText )
			{
				m_translations[(int)language] = translatedText;
			}			

			public TranslatedText GetTranslatedTextFor( Language language )
			{
				return m_translations[(int)language];
			}
		}

		/// <summary>
		/// The position of each value is the index of its &gt;|&lt; separated column in a
		/// translation line, so English is always the first column.
		/// </summary>
		public enum Language
		{
			English = 0,
			Arabic,
			Bulgarian,
			Catalan,
			Czech,
			Danish,
			Dutch,
			Finnish,
			French,
			German,
			Greek,
			Italian,
			Japanese,
			Korean,
			Norwegian,			
			Polish,
			Portuguese,
			Portuguese_Brazil,
			Romanian,
			Russian,
			Spanish,
			Swedish,
			Simplified_Chinese,
			Traditional_Chinese,
			Thai,
			Turkish,
			Ukrainian,
			Count
		}

		/// <summary>
		/// Unregisters a TextMesh as part of an action sequence, doing its whole job in its first
		/// Step.
		/// </summary>
		public class RemoveTranslatedTextMeshAction : lemon.Action
		{
			public TextMesh target;
			
			public RemoveTranslatedTextMeshAction(TextMesh textMesh)
			{
				target = textMesh;
			}
			
			override protected ActionStatus Step()
			{
				LocalizationManager.Get().RemoveTranslatedTextMesh( target );
				return ActionStatus.Stopped;
			}
			
		}
		
		/// <summary>
		/// Dispatched from GenerateChangeAllTextMeshesLanguage right after the current language is
		/// set, before the returned text animations have run.
		/// </summary>
		public static lemon.Event onGameLanguageChange { get; private set; }
		
		private GameText[] m_gameText;
		private Language m_currentLanguage;
		/// <summary>
		/// Meshes whose text is rebuilt on a language change; each entry keeps the id and parameter
		/// needed to regenerate its string.
		/// </summary>
		private List<TranslatedTextMesh> m_translatedTextMeshes;
		
		private static LocalizationManager ms_instance;
		public static LocalizationManager Get()
		{
			return ms_instance;
		}
		
		/// <summary>
		/// The singleton and the text table are set before loading because the getters and
		/// InitTranslation depend on them; the mesh list and event exist only after this call.
		/// </summary>
		public void Init()
		{
			ms_instance = this;
			
			m_gameText = new GameText[(int)FlatHeroesText.Count];
			InitTranslations( "localization/translations");			
			
			m_translatedTextMeshes = new List<TranslatedTextMesh>();
			onGameLanguageChange = new lemon.Event();
			
			m_currentLanguage = GetDefaultGameLanguage();
			// The Steam-derived language is passed along when reading the saved Language option
			// and is then written back, so the save always ends up holding the language in use.
			m_currentLanguage = (Language)SaveGameManager.Get().GetOptionState(OptionsMenu.Options.Language, (int)m_currentLanguage);
            
            SaveGameManager.Get().SetOptionState(OptionsMenu.Options.Language, (int)m_currentLanguage);
		}
		
		
		/// <summary>
		/// Each non-empty line is expected as key:|:translations; ids are filled in enum order, and
		/// if the resource cannot be loaded it logs an error and leaves every entry null.
		/// </summary>
		private void InitTranslations(string filePath)
		{
			TextAsset textData = (TextAsset)Resources.Load(filePath, typeof(TextAsset));			
			
			if (textData == null)
			{
				Debug.LogError( "Error loading localization file (" + filePath + ")");
				return;
			}		
			
			StringReader reader = new StringReader( textData.text );
			using (reader)
			{
				int currentLine = 0;
				string line;
				do
				{
					line = reader.ReadLine();
					if (line != null && line.Length > 0)
					{
						// Walks the ids forward until one matches this line's key, ignoring case,
						// and gives each skipped id its own lowercase name as the text in every
						// language. For example, a file that starts with a "waves" line makes
						// LanguageItself show "languageitself".
						while (line.Split(new string[]{":|:"}, StringSplitOptions.None)[0].ToLower() != ((FlatHeroesText)currentLine).ToString().ToLower())
						{
							InitTranslation( (FlatHeroesText)currentLine, ((FlatHeroesText)currentLine).ToString().ToLower() );
							currentLine++;
						}
						InitTranslation( (FlatHeroesText)currentLine, line.Split(new string[]{":|:"}, StringSplitOptions.None)[1] );
						currentLine++;
					}
				} while (line != null);
				
				while (currentLine < (int)FlatHeroesText.Count)
				{
					// Translation is missing, so let's set the game element id as the text (for debug purposes)
					InitTranslation( (FlatHeroesText)currentLine, ((FlatHeroesText)currentLine).ToString().ToLower() );
					currentLine++;
				}
				
				reader.Close();
			}
		}
		
		/// <summary>
		/// Maps the prefix of Steam's current game language string to a Language. Hungarian, any
		/// unmatched string, and running without Steam all give English.
		/// </summary>
		public static Language GetDefaultGameLanguage()
		{
			// Get Steam support
			if (SteamManager.Initialized)
			{
				// Get game language id from app
				string gameLang = SteamApps.GetCurrentGameLanguage();

				if (gameLang.StartsWith("brazilian"))
				{
					return Language.Portuguese_Brazil;
				}
				else if (gameLang.StartsWith("bulgarian"))
				{
					return Language.Bulgarian;
				}
				else if (gameLang.StartsWith("czech"))
				{
					return Language.Czech;
				}
				else if (gameLang.StartsWith("danish"))
				{
					return Language.Danish;
				}
				else if (gameLang.StartsWith("dutch"))
				{
					return Language.Dutch;
				}
				else if (gameLang.StartsWith("english"))
				{
					return Language.English;
				}
				else if (gameLang.StartsWith("finnish"))
				{
					return Language.Finnish;
				}
				else if (gameLang.StartsWith("french"))
				{
					return Language.French;
				}
				else if (gameLang.StartsWith("german"))
				{
					return Language.German;
				}
				else if (gameLang.StartsWith("greek"))
				{
					return Language.Greek;
				}
				else if (gameLang.StartsWith("hungarian"))
				{
					return Language.English;
				}
				else if (gameLang.StartsWith("italian"))
				{
					return Language.Italian;
				}
				else if (gameLang.StartsWith("japanese"))
				{
					return Language.Japanese;
				}
				else if (gameLang.StartsWith("korean"))
				{
					return Language.Korean;
				}
				else if (gameLang.StartsWith("norwegian"))
				{
					return Language.Norwegian;
				}
				else if (gameLang.StartsWith("polish"))
				{
					return Language.Polish;
				}
				else if (gameLang.StartsWith("portuguese"))
				{
					return Language.Portuguese;
				}
				else if (gameLang.StartsWith("romanian"))
				{
					return Language.Romanian;
				}
				else if (gameLang.StartsWith("russian"))
				{
					return Language.Russian;
				}
				else if (gameLang.StartsWith("schinese"))
				{
					return Language.Simplified_Chinese;
				}
				else if (gameLang.StartsWith("spanish"))
				{
					return Language.Spanish;
				}
				else if (gameLang.StartsWith("swedish"))
				{
					return Language.Swedish;
				}
				else if (gameLang.StartsWith("tchinese"))
				{
					return Language.Traditional_Chinese;
				}
				else if (gameLang.StartsWith("thai"))
				{
					return Language.Thai;
				}
				else if (gameLang.StartsWith("turkish"))
				{
					return Language.Turkish;
				}
				else if (gameLang.StartsWith("ukrainian"))
				{
					return Language.Ukrainian;
				}
			}				

			// Default fallback
			return Language.English;
		}

		public static bool IsDefaultCurrentLanguageJijijaja()
		{
			return IsJijijajaLanguage( GetDefaultGameLanguage() );
		}

		/// <summary>
		/// Returns false only for Russian, Simplified and Traditional Chinese, Bulgarian, Polish
		/// and Ukrainian, and true for every other language.
		/// </summary>
		public static bool IsJijijajaLanguage( Language language )
		{
			return language != Language.Russian &&
				language != Language.Simplified_Chinese &&
				language != Language.Traditional_Chinese &&
				language != Language.Bulgarian &&
				language != Language.Polish &&
				language != Language.Ukrainian;
		}
		
		/// <summary>
		/// Languages are taken by position, so an entry with only three columns covers English,
		/// Arabic and Bulgarian, and the rest copy the English text.
		/// </summary>
		private void InitTranslation( FlatHeroesText textId, string textLine )
		{	
			// Game element lines should be like  	Translation0>|<Translation1>|:.......TranslationN
			
			GameText gameText = new GameText(textId);
			
			string[] languageStrings = textLine.Split(new string[]{">|<"}, StringSplitOptions.None);
			
			// Add current language translations, from 0 to the rest
			for (int lang= 0; lang < languageStrings.Length; lang++)
			{
				// languageStrings[lang] may have a scale and an offset ($)

				string[] splitProps = languageStrings[lang].Split('$');
				// An entry with more than three $ parts, or whose scale or offset fails to parse
				// with the invariant culture, gets no TranslatedText, so its slot stays null.
				if( splitProps.Length == 1 )
				{
					// Default values for scale and offset
					gameText.SetTranslation((Language)lang, new TranslatedText(splitProps[0], 1.0f, 0.0f));
				}
				else if( splitProps.Length == 2 )
				{
					float scale;
					if(float.TryParse( splitProps[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out scale ))
					{
						gameText.SetTranslation((Language)lang, new TranslatedText(splitProps[0], scale, 0.0f));
					}
				}
				else if( splitProps.Length == 3 )
				{
					float scale;
					float offset;
					if( float.TryParse( splitProps[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out scale ) && float.TryParse( splitProps[2], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out offset ) )
					{
						gameText.SetTranslation((Language)lang, new TranslatedText(splitProps[0], scale, offset));
					}
				}
				
			}

			// Fill with english rest of elements
			for (int lang= languageStrings.Length; lang < (int)Language.Count; lang++)
			{
				// The copied English text always gets scale 1 and offset 0, even when the English
				// entry has its own scale or offset.
				gameText.SetTranslation((Language)lang, new TranslatedText(gameText.GetTranslatedTextFor(Language.English).stringText, 1.0f, 0.0f));
			}
			
			// Add translation to the collection
			m_gameText[(int)textId] = gameText;
		}
		
		public TranslatedText GetTranslatedText(FlatHeroesText textId)
		{
			return GetTranslatedText( textId, m_currentLanguage );
		}

		public TranslatedText GetTranslatedTextRaw(FlatHeroesText textId)
		{
			return GetTranslatedTextRaw( textId, m_currentLanguage );
		}

		public TranslatedText GetTranslatedText(FlatHeroesText textId, Language language)
		{
			return GetTranslatedTextInternal(textId, language, false);
		}

		public TranslatedText GetTranslatedTextRaw(FlatHeroesText textId, Language language)
		{
			return GetTranslatedTextInternal(textId, language, true);
		}

		/// <summary>
		/// Ids at or past Count, or ids with no loaded entry, fall back to the enum name turned
		/// from camel case into words. The stored entry is copied, so callers may change the result
		/// without affecting the table; raw skips Arabic shaping but still adds the size tag.
		/// </summary>
		private TranslatedText GetTranslatedTextInternal(FlatHeroesText textId, Language language, bool raw)
		{
			if( textId >= FlatHeroesText.Count || m_gameText[(int)textId] == null )
			{
				return new TranslatedText(StringUtils.CamelToText(textId.ToString()), 1.0f, 0.0f);
			}

			TranslatedText baseText = m_gameText[(int)textId].GetTranslatedTextFor(language);
			TranslatedText translatedText = new TranslatedText(baseText.stringText, baseText.scale, baseText.offset);
			
			// If Arabic, reverse letters
			if(!raw && language == LocalizationManager.Language.Arabic)
			{
				translatedText.stringText = ArabicFixer.Fix(baseText.stringText);
			}

			// The size tag wraps the already shaped text, so it is never passed through
			// ArabicFixer.
			int  textSize = GetTextSize(textId, language);
			if( textSize > 0 )
			{
				translatedText.stringText = "<size=" + textSize + ">" + translatedText.stringText + "</size>";
			}
			
			return translatedText;
		}

		/// <summary>
		/// Returns a rich-text font size for the menu ids only, or -1 when none applies. On screens
		/// narrower than 16:9 the size shrinks in proportion: at 4:3 the ratio is 1.333/1.778 =
		/// 0.75, so Japanese 45 becomes 34, and a language with no fixed size starts from 60 and
		/// becomes 45.
		/// </summary>
		private int GetTextSize( FlatHeroesText textId, Language language )
		{
			int textSize = -1;
			if( IsMenuText(textId) )
			{
				switch(language)
				{
				case Language.Japanese:
					textSize = 45;
					break;
				case Language.Korean:
					textSize = 50;
					break;
				case Language.Greek:
					textSize = 38;
					break;
				case Language.Russian:
					textSize = 52;
					break;
				case Language.Bulgarian:
					textSize = 40;
					break;
				}


				float aspect = CameraUtils.main.aspect;
				float originalAspect = 16.0f / 9.0f;
				float screenRatio = aspect / originalAspect;

				if( screenRatio < 1.0f )
				{
					if(textSize < 0)
						textSize = 60;

					textSize = Mathf.RoundToInt(textSize * screenRatio);
				}
			}

			return textSize;
		}

		private bool IsMenuText(FlatHeroesText textId)
		{
			// The ids whose text gets a size override in GetTextSize.
			return textId == FlatHeroesText.Menu || textId == FlatHeroesText.Next || textId == FlatHeroesText.Continue ||
				textId == FlatHeroesText.SkipLevel || textId == FlatHeroesText.Retry || textId == FlatHeroesText.Restart ||
				textId == FlatHeroesText.NextRound || textId == FlatHeroesText.ChallengeAgain || textId == FlatHeroesText.Reconnect ||
				textId == FlatHeroesText.ViewHighscores || textId == FlatHeroesText.Tweet || textId == FlatHeroesText.Leaderboards ||
				textId == FlatHeroesText.OK;
		}

		// Get translation with a parameter somewhere inside
		public TranslatedText GetTranslatedTextWithParameter(FlatHeroesText textId, string parameter)
		{
			// Reads the current language's entry directly, with no id range or null check and no
			// fallback text, and every * in it is replaced by the parameter.
			TranslatedText baseText = m_gameText[(int)textId].GetTranslatedTextFor(m_currentLanguage);

			TranslatedText translatedText = new TranslatedText(baseText.stringText, baseText.scale, baseText.offset);
			
			if(m_currentLanguage == LocalizationManager.Language.Arabic)
			{
				// A parameter holding a closing markup tag is inserted after the base text is
				// shaped, so the tag is not passed through ArabicFixer; plain parameters are
				// inserted first and shaped together with the text.
				if(parameter.Contains("</"))
				{
					translatedText.stringText = ArabicFixer.Fix(baseText.stringText).Replace("*", parameter);
				}
				else
				{
					translatedText.stringText = ArabicFixer.Fix( baseText.stringText.Replace("*", parameter));
				}
			}
			else
			{
				translatedText.stringText = baseText.stringText.Replace("*", parameter);
			}

			int  textSize = GetTextSize(textId, m_currentLanguage);
			if( textSize > 0 )
			{
				translatedText.stringText = "<size=" + textSize + ">" + translatedText.stringText + "</size>";
			}

			return translatedText;
		}
		
		public void AddTranslatedTextMesh(TextMesh textMesh, FlatHeroesText textId)
		{
			m_translatedTextMeshes.Add( new TranslatedTextMesh(textMesh, textId, string.Empty) );
		}
		
		public void AddTranslatedTextMesh(TextMesh textMesh, FlatHeroesText textId, string parameter)
		{
			m_translatedTextMeshes.Add( new TranslatedTextMesh(textMesh, textId, parameter) );
		}
		
		/// <summary>
		/// Removes only the first entry registered for this TextMesh; an unregistered mesh is
		/// ignored.
		/// </summary>
		public void RemoveTranslatedTextMesh(TextMesh textMesh)
		{
			bool found = false;
			TranslatedTextMesh foundTranslatedTextMesh = null;
			
			for( int i = 0; i < m_translatedTextMeshes.Count && !found; i++)
			{
				foundTranslatedTextMesh = m_translatedTextMeshes[i];
				found = foundTranslatedTextMesh.m_textMesh == textMesh;
			}
			
			if( found )
			{
				m_translatedTextMeshes.Remove(foundTranslatedTextMesh);
			}
		}
		
		/// <summary>
		/// Switches the language and fires the event straight away, but the meshes only change when
		/// the returned action runs. All meshes animate side by side, each reading its new text
		/// when the action list is built.
		/// </summary>
		public lemon.Action GenerateChangeAllTextMeshesLanguage(Language newLanguage)
		{
			m_currentLanguage = newLanguage;
			onGameLanguageChange.Dispatch();
			
			ActionParallelList parallel = new ActionParallelList();
			
			for( int i = 0; i < m_translatedTextMeshes.Count; i++)
			{
				// A destroyed Unity object compares equal to null; it is dropped here and i steps
				// back so the next entry is not skipped.
				if(m_translatedTextMeshes[i].m_textMesh == null)
				{
					m_translatedTextMeshes.RemoveAt( i );
					i--;
				}
				else
				{
					TranslatedTextMesh translatedTextMesh = m_translatedTextMeshes[i];
					float initialAlpha = translatedTextMesh.m_textMesh.color.a;
					float fontSize = translatedTextMesh.m_textMesh.fontSize;

					// Fades out over 0.05s, swaps the text, then over 0.12s fades back to the
					// original alpha while growing from 80% to the original font size.
					ActionList justAlphaList = new ActionList();
					justAlphaList.Add( new TextMeshColorAlphaInterpolation( translatedTextMesh.m_textMesh, 0, 0.05f, Ease.InSin ) );
					justAlphaList.Add( new TextMeshSetText( translatedTextMesh.m_textMesh, GetTranslatedTextWithParameter(translatedTextMesh.m_textId, translatedTextMesh.m_parameter).stringText ) );

					ActionParallelList alphaAndSizeParallel = new ActionParallelList();
					alphaAndSizeParallel.Add( new TextMeshColorAlphaInterpolation( translatedTextMesh.m_textMesh, initialAlpha, 0.12f, Ease.OutSin ) );
					alphaAndSizeParallel.Add( new TextMeshSizeInterpolation( translatedTextMesh.m_textMesh, fontSize * 0.8f, fontSize, 0.12f, Ease.OutSin ) );
					justAlphaList.Add (alphaAndSizeParallel);
					parallel.Add( justAlphaList );
				}
			}
			
			return parallel;
		}

		public static string RemoveQuotations(string text)
		{
			// Remove quotations from names, since they don't render right
            string temp = text;
			temp = temp.Replace("\"", string.Empty);
            temp = temp.Replace("「", string.Empty);
            temp = temp.Replace("」", string.Empty);
            temp = temp.Replace("«", string.Empty);
            temp = temp.Replace("»", string.Empty);
            temp = temp.Replace("„", string.Empty);
            temp = temp.Replace("”", string.Empty);
			return temp;
		}

		/// <summary>
		/// One registered mesh with the text id and * parameter used to regenerate its string.
		/// </summary>
		private class TranslatedTextMesh
		{			
			public TextMesh m_textMesh;
			public FlatHeroesText m_textId;
			public string m_parameter;
			
			public TranslatedTextMesh(TextMesh textMesh, FlatHeroesText textId, string parameter)
			{
				m_textMesh = textMesh;
				m_textId = textId;
				m_parameter = parameter;
			}
		}
	}
}
