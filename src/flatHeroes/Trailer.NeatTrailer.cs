/*
 * Builds a timed promotional sequence as one parallel action list that schedules everything on
 * itself with start offsets. The constructor fills m_words with timed word and texture items for
 * the selected trailer type, loads a trailer level, creates the title, shop images, console icon
 * and captions, and then queues their show actions. Words play through a sequential list in which
 * each step hides the previous item, shows the next one and waits for its time. The sum of those
 * word times (delay2) therefore decides when the closing captions and images appear. m_words must
 * be filled before the loop that builds textList reads it.
 */
namespace flatHeroes
{
	using UnityEngine;
	using System.Collections.Generic;
	using lemon.graphic;
	using lemon;
	
	public partial class Trailer : ActionList
	{

		partial class NeatTrailer : ActionParallelList
		{
			/// <summary>
			/// Read by the switch in the constructor. Field initializers run before the constructor
			/// body, so this value picks which word script and captions get built.
			/// </summary>
			private Type trailerType = Type.DemoEng;

			/// <summary>
			/// Does all setup eagerly: objects are created and positioned here, and each animation
			/// is queued with its start offset. Nothing plays until this list is executed, except
			/// the title's square, which is shown at once.
			/// </summary>
			public NeatTrailer()
			{
				m_words = new List<NeatItem>();
			

				// Stays null unless the chosen case assigns it. When set, it is the last word; the
				// closing group slides it upward first and starts the shop images 0.3 s later.
				WordItem toPlayItem = null;
				// The demo cases create these two captions, and they are shown after the word
				// sequence ends.
				TextObject demoText = null;
				TextObject availableText = null;

				switch(trailerType)
				{
					case Type.Launch15Off:


						// An empty first entry on 0.1 s. The first playback step hides the title
						// and shows this blank, so the screen is empty for a tenth of a second
						// before the first real word.
						m_words.Add (new WordItem(string.Empty,0.1f, StyleManager.currentPalette.special));
						m_words.Add (new WordItem("is",0.35f, StyleManager.currentPalette.special));
						m_words.Add (new WordItem("out",0.35f, StyleManager.currentPalette.special));
						m_words.Add (new WordItem("now",0.45f, StyleManager.currentPalette.attack));

						m_words.Add (new WordItem("on",0.35f, StyleManager.currentPalette.special));
					// Texture entries are NeatItems but not WordItems, so in the playback loop the
					// as-cast yields null for them and the shake check is skipped.
					m_words.Add (new TextureItem("NotGameStuff/Textures/humbleStore",0.5f,0.8f));

						m_words.Add (new WordItem("with",0.3f, StyleManager.currentPalette.special));
						m_words.Add (new WordItem("a",0.32f, StyleManager.currentPalette.special));


					m_words.Add (new BreakableTextureItem ("NotGameStuff/Textures/15off", 300, 2,1f,2f,true));
						m_words.Add (new WordItem("featuring:",0.5f, StyleManager.currentPalette.special));

						m_words.Add (new WordItem("run",0.2f, StyleManager.currentPalette.special));
						m_words.Add (new WordItem("jump",0.2f, StyleManager.currentPalette.special));
						m_words.Add (new WordItem("dash",0.2f, StyleManager.currentPalette.special));
						m_words.Add (new WordItem("smash",0.3f, StyleManager.currentPalette.attack));
						m_words.Add (new WordItem("300+ levels",0.3f, StyleManager.currentPalette.special));
						m_words.Add (new WordItem("single mode",0.5f, StyleManager.currentPalette.player1));
						m_words.Add (new WordItem("coop mode",0.5f, StyleManager.currentPalette.player2));
						m_words.Add (new WordItem("versus modes",0.5f, StyleManager.currentPalette.player3));
						// A rapid run of 0.15 s entries keeps these feature words flashing past
						// before the slower 0.7 s closers.
						m_words.Add (new WordItem("enemies",0.15f, StyleManager.currentPalette.special));
						m_words.Add (new WordItem("tight controls",0.15f, StyleManager.currentPalette.special));
						m_words.Add (new WordItem("challenges",0.15f, StyleManager.currentPalette.special));
						m_words.Add (new WordItem("minimalism",0.15f, StyleManager.currentPalette.special));
						m_words.Add (new WordItem("slow mo",0.15f, StyleManager.currentPalette.special));
						m_words.Add (new WordItem("code driven animations",0.15f, StyleManager.currentPalette.special));
						m_words.Add (new WordItem("physically based movement*",0.15f, StyleManager.currentPalette.special));
						m_words.Add (new WordItem("ninja feeling*",0.15f, StyleManager.currentPalette.special));
						m_words.Add (new WordItem("intense action",0.7f, StyleManager.currentPalette.special));
						m_words.Add (new WordItem("epic bosses",0.7f, StyleManager.currentPalette.attack));
						m_words.Add (new WordItem("...",1f, StyleManager.currentPalette.special));
						m_words.Add (new WordItem("Get it now!",1f, StyleManager.currentPalette.special));
					
						break;



				case Type.Game:


					m_words.Add (new WordItem(string.Empty,0.1f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("is",0.35f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("a",0.3f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("minimalistic",0.45f, StyleManager.currentPalette.special));

					m_words.Add (new WordItem("epic",0.55f, StyleManager.currentPalette.attack));

					m_words.Add (new WordItem("adventure",0.45f, StyleManager.currentPalette.special));
					// Empty entry held for 5 s. No word is visible for that span, and it adds 5 s
					// to delay2, which pushes back every caption scheduled after the words.
					m_words.Add (new WordItem(string.Empty,5f, StyleManager.currentPalette.special,"blanc space for video"));
					m_words.Add (new WordItem("featuring:",0.5f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("solo",0.5f, StyleManager.currentPalette.player1));
					m_words.Add (new WordItem("coop",0.5f, StyleManager.currentPalette.player2));
					m_words.Add (new WordItem("versus",0.5f, StyleManager.currentPalette.player3));
					m_words.Add (new WordItem("survival",0.3f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("daily challenges",0.3f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("300+ levels",0.3f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("delightful controls",0.2f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("minimalist",0.15f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("sharp enemies",0.15f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("stylish movement",0.15f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("slow mo",0.15f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("hot join",0.15f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("code driven animations",0.15f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("physically based movement",0.15f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("ninja feeling",0.15f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("intense action",0.7f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("epic bosses",0.7f, StyleManager.currentPalette.attack));
					m_words.Add (new WordItem("...",1f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("be a Hero!",0.7f, StyleManager.currentPalette.special));
					// Kept in toPlayItem and built with an explicit position. As the last entry,
					// no later step deactivates it, so it stays visible and is slid up by 1.32 in
					// the closing group.
					toPlayItem = new WordItem("July 5",1f, StyleManager.currentPalette.attack,new Vector3(0,0,6.03f));
					m_words.Add (toPlayItem);

						break;


				case Type.DemoEng:

						
					// Demo timing: the entries before the 5 s gap add up to 2.2 s
					// (0.1+0.35+0.3+0.45+0.55+0.45), and the whole script totals 15.6 s.
					m_words.Add (new WordItem(string.Empty,0.1f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("is",0.35f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("a",0.3f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("minimalistic",0.45f, StyleManager.currentPalette.special));

					m_words.Add (new WordItem("epic",0.55f, StyleManager.currentPalette.attack));

					m_words.Add (new WordItem("adventure",0.45f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem(string.Empty,5f, StyleManager.currentPalette.special,"blanc space for video"));
					m_words.Add (new WordItem("featuring:",0.5f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("solo",0.5f, StyleManager.currentPalette.player1));
					m_words.Add (new WordItem("coop",0.5f, StyleManager.currentPalette.player2));
					m_words.Add (new WordItem("versus",0.5f, StyleManager.currentPalette.player3));
					m_words.Add (new WordItem("survival",0.3f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("daily challenges",0.3f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("300+ levels",0.3f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("delightful controls",0.2f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("minimalist",0.15f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("sharp enemies",0.15f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("stylish movement",0.15f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("slow mo",0.15f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("hot join",0.15f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("code driven animations",0.15f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("physically based movement",0.15f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("ninja feeling",0.15f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("intense action",0.7f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("epic bosses",0.7f, StyleManager.currentPalette.attack));
					m_words.Add (new WordItem("...",1f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("be a Hero!",0.7f, StyleManager.currentPalette.special));
					// An empty last entry kept as toPlayItem. Nothing is visible, but it still
					// waits 1 s and is the object moved up later, so the timing matches the Game
					// script.
					toPlayItem = new WordItem(string.Empty,1f, StyleManager.currentPalette.attack,"void end");
					m_words.Add (toPlayItem);

					// Large caption placed above centre at y 0.34 with scale 0.08. Its
					// fade-and-move show uses 0.2 s timings and a 0.08 downward offset, and is
					// played later through Show().
					demoText = CreateText("Demo",FontType.CorbertRegular);
					demoText.transform.localScale = Vector3.one*0.08f;
					demoText.transform.position = Vector3.up * 0.34f; 

					demoText.GenerateFadeMovementShow3(0.2f,0.2f,Ease.InQuad,Ease.InQuad,Vector3.down*0.08f);

					// The emphasis colour sets the caption to opaque; it only becomes visible when
					// its queued show runs.
					demoText.SetOpaqueColor (StyleManager.currentPalette.attack);

					// Smaller line below centre (y -0.182, scale 0.038, about half the caption's
					// 0.08), queued 0.6 s after the Demo caption.
					availableText = CreateText("available now",FontType.CorbertRegular);
					availableText.transform.position = Vector3.up * -0.182f; 
					availableText.transform.localScale = Vector3.one *0.038f;
					availableText.GenerateFadeMovementShow3(0.2f,0.2f,Ease.InQuad,Ease.InQuad,Vector3.down*0.08f);
					availableText.SetOpaqueColor (StyleManager.currentPalette.special);
					break;

				case Type.DemoSp:
					m_words.Add (new WordItem(string.Empty,0.1f, StyleManager.currentPalette.special));
					// Same timing pattern as the English demo, so delay2 is also 15.6 s. The
					// emphasis colour falls on the third word here.
					m_words.Add (new WordItem("es",0.35f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("una",0.3f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("épica",0.45f, StyleManager.currentPalette.attack));

					m_words.Add (new WordItem("aventura",0.55f, StyleManager.currentPalette.special));

					m_words.Add (new WordItem("minimalista",0.45f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem(string.Empty,5f, StyleManager.currentPalette.special,"blanc space for video"));
					m_words.Add (new WordItem("incluye:",0.5f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("solo",0.5f, StyleManager.currentPalette.player1));
					m_words.Add (new WordItem("cooperativo",0.5f, StyleManager.currentPalette.player2));
					m_words.Add (new WordItem("versus",0.5f, StyleManager.currentPalette.player3));
					m_words.Add (new WordItem("modo supervivencia",0.3f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("retos diarios",0.3f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("300+ niveles",0.3f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("control exquisito",0.2f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("minimalismo",0.15f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("enemigos tenaces",0.15f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("movimiento elegante",0.15f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("slow mo",0.15f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("hot join",0.15f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("animaciones super fluidas",0.15f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("physically based movement",0.15f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("setimiento ninja",0.15f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("acción intensa",0.7f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("jefes finales épicos",0.7f, StyleManager.currentPalette.attack));
					m_words.Add (new WordItem("...",1f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("¡Sé un heroe!",0.7f, StyleManager.currentPalette.special));
					toPlayItem = new WordItem(string.Empty,1f, StyleManager.currentPalette.attack,"void end");
					m_words.Add (toPlayItem);

					demoText = CreateText("Demo",FontType.CorbertRegular);
					demoText.transform.localScale = Vector3.one*0.08f;
					demoText.transform.position = Vector3.up * 0.34f; 

					demoText.GenerateFadeMovementShow3(0.2f,0.2f,Ease.InQuad,Ease.InQuad,Vector3.down*0.08f);

					demoText.SetOpaqueColor (StyleManager.currentPalette.attack);

					availableText = CreateText("disponible ya en",FontType.CorbertRegular);
					availableText.transform.position = Vector3.up * -0.182f; 
					availableText.transform.localScale = Vector3.one *0.038f;
					availableText.GenerateFadeMovementShow3(0.2f,0.2f,Ease.InQuad,Ease.InQuad,Vector3.down*0.08f);
					availableText.SetOpaqueColor (StyleManager.currentPalette.special);

					break;


				case Type.DemoFr:
					// This script has one more entry (the 0.4 s word after the emphasised one), so
					// its words total 16.0 s and every later caption starts 0.4 s later than in
					// the other demo scripts.
					m_words.Add (new WordItem(string.Empty,0.1f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("C’est",0.35f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("une",0.3f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("aventure ",0.55f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("épique",0.45f, StyleManager.currentPalette.attack));
					m_words.Add (new WordItem("et", 0.4f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("minimaliste",0.45f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem(string.Empty,5f, StyleManager.currentPalette.special,"blanc space for video"));
					m_words.Add (new WordItem("incluye:",0.5f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("1 joueur",0.5f, StyleManager.currentPalette.player1));
					m_words.Add (new WordItem("coopératif",0.5f, StyleManager.currentPalette.player2));
					m_words.Add (new WordItem("versus",0.5f, StyleManager.currentPalette.player3));
					m_words.Add (new WordItem("mode survie",0.3f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("défis journaliers",0.3f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("300+ niveaux",0.3f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("control exquisito",0.2f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("minimalisme",0.15f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("Ennemis tenaces",0.15f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("movimiento elegante",0.15f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("slow mo",0.15f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("hot join",0.15f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("animations fluides",0.15f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("physically based movement",0.15f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("sentiment Ninja",0.15f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("action intense",0.7f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("Epic Bosses",0.7f, StyleManager.currentPalette.attack));
					m_words.Add (new WordItem("...",1f, StyleManager.currentPalette.special));
					m_words.Add (new WordItem("«Sois un héros!",0.7f, StyleManager.currentPalette.special));
					toPlayItem = new WordItem(string.Empty,1f, StyleManager.currentPalette.attack,"void end");
					m_words.Add (toPlayItem);

					demoText = CreateText("Demo",FontType.CorbertRegular);
					demoText.transform.localScale = Vector3.one*0.08f;
					demoText.transform.position = Vector3.up * 0.34f; 

					demoText.GenerateFadeMovementShow3(0.2f,0.2f,Ease.InQuad,Ease.InQuad,Vector3.down*0.08f);

					demoText.SetOpaqueColor (StyleManager.currentPalette.attack);

					availableText = CreateText("déjà disponible sur",FontType.CorbertRegular);
					availableText.transform.position = Vector3.up * -0.182f; 
					availableText.transform.localScale = Vector3.one *0.038f;
					availableText.GenerateFadeMovementShow3(0.2f,0.2f,Ease.InQuad,Ease.InQuad,Vector3.down*0.08f);
					availableText.SetOpaqueColor (StyleManager.currentPalette.special);

					break;




				}

				// The level load comes before the FindObjectOfType call, so the search runs
				// against the trailer level's scene objects.
				Game.coopWaves.levelSchedulerListWorlds.LoadLevel("waves/trailer/neatTrailer", GameManagersSet.main);

				ScenarioArea area = GameObject.FindObjectOfType<ScenarioArea>();
				// Creates the area's platforms during setup, before any of the queued actions run.
				area.c_scenarioPlatforms.PreCreatePlatforms(true);
				List<Platform> allPlatforms = area.c_scenarioPlatforms.GetPlatforms();

				// Both shop images start fully transparent and get a show that fades in with
				// 0.4/0.8 timings while rising by 0.1. They stay invisible until shopList plays.
				TextureFrame nintendoEShopText = TextureFrame.GenerateGameObject("NotGameStuff/Textures/nintendoEShopJustText");
				nintendoEShopText.transform.localPosition = new Vector3(-1.09825f,-1.443f,4.18f);
				nintendoEShopText.transform.localScale  = Vector3.one * 0.5f;
				nintendoEShopText.SetAlpha (0);
				nintendoEShopText.GenerateFadeMovementShow (0.4f,0.8f,Ease.OutQuad,Ease.OutQuad,Vector3.up*0.1f);

				TextureFrame nintendoESHopBag = TextureFrame.GenerateGameObject("NotGameStuff/Textures/nintendoEShopJustBag");
				nintendoESHopBag.transform.localPosition = new Vector3(-3.26f,-1.35f,4.18f);
				nintendoESHopBag.transform.localScale  = Vector3.one * 0.5f;
				nintendoESHopBag.SetAlpha (0);
				nintendoESHopBag.GenerateFadeMovementShow (0.4f,0.8f,Ease.OutQuad,Ease.OutQuad,Vector3.up*0.1f);

				// Bag first, text 0.3 s later. This list is nested in showTogetherList, so both
				// delays count from when that list starts.
				ActionParallelList shopList = new ActionParallelList ();
				shopList.Add (nintendoESHopBag.Show ());
				shopList.AddWithDelay (nintendoEShopText.Show(), 0.3f);

				// Icon sits right of centre at x 2.09, at the same z of 4.18 as the shop images,
				// scaled 0.88 and set to opaque red.
				NintendoSwitchIcon nswIcon =  NintendoSwitchIcon.GenerateGameObject (NintendoSwitchIcon.Version.Landscape, NintendoSwitchIcon.ClickAnimationMode.OnShow);
				nswIcon.transform.localPosition = new Vector3(2.09f,-1.23f,4.18f);
				nswIcon.transform.localScale = Vector3.one * 0.88f;
				nswIcon.SetOpaqueColor(new Color32(242,0,0,255));
				// An action that moves the camera to (0,0,-7.5) when it is played at 2.8 s, not an
				// immediate move.
				SetPositionAction cameraShow = new SetPositionAction(Camera.main.transform,-Vector3.forward*7.5f,false);
				ActionParallelList playersShow = new ActionParallelList ();

				// Players stand 0.87 apart, starting 1.5 spacings left of zero. With four players
				// x runs -1.305, -0.435, 0.435, 1.305, centred on zero. Each starts 1.5 below its
				// spot, and entries are staggered by 0.06 s.
				float playersOffset = 0;
				float playersOffsetAdd =0.06f;
				float playByDistTime = 0.3f;
				float playByDist = 0.3f;
				float stagesXsep = 0.87f;
				float playersX =stagesXsep*-1.5f;
				float playersY = -0.18f;
				float playersZ = 2.43f;
				for(int i=0;i<PlayerManager.numPlayers;i++)
				{
					Vector3 playerPos = new Vector3(playersX,playersY,playersZ);
					Vector3 playerPosOrigin = playerPos + Vector3.down*1.5f;
					playersX+=stagesXsep;
					// Fraction of the way through the players, 0 for the first and 1 for the last.
					// With 4 players, i=2 gives 2/3, and moveTime is Lerp(0.3, 0.3, 2/3) = 0.3
					// because both ends are equal. Changing one end would spread the rise times.
					float percent = (i/(((float)PlayerManager.numPlayers)-1));
					float moveTime = Mathf.Lerp(playByDistTime,playByDist,percent);
					playersShow.AddWithDelay(new PositionInterpolation(PlayerManager.main.allPlayers[i].transform,playerPosOrigin,playerPos,moveTime,Ease.OutBackSuperSuperLight),playersOffset);
					// The scale animation starts 0.4 s after that player's rise begins, which is
					// after a 0.3 s move has ended.
					playersShow.AddWithDelay(new ScaleInterpolation(PlayerManager.main.allPlayers[i].transform,0,0.12f,Ease.OutQuad),playersOffset+0.4f);
					playersOffset+=playersOffsetAdd;
				}

				// Title is scaled 2.2 and parked at y -5. Its square is shown immediately with
				// Execute and then deactivated, so it is already in its shown state but hidden
				// when the title animates in.
				FlatHeroesTitle flatT = FlatHeroesTitle.GenerateGameObject ();
				flatT.transform.localScale = Vector3.one*2.2f;
				flatT.winnerSquare.SetScale(1);
				flatT.winnerSquare.Show ().Execute();
				flatT.winnerSquare.gameObject.SetActive (false);
				flatT.transform.position = Vector3.down*5;
				ActionParallelList showFlatHeroes = new ActionParallelList ();
				// Rises from y -2.5 to 0.26 in 0.3 s together with the title's own show. The
				// players follow 0.2 s into this list, at 3.8 s on the main timeline.
				showFlatHeroes.Add (new PositionInterpolation(flatT.transform,Vector3.down*2.5f,Vector3.up*0.26f,0.3f,Ease.OutQuad));
				showFlatHeroes.Add (flatT.Show ());
			 
				showFlatHeroes.AddWithDelay (playersShow, 0.2f);

				ActionParallelList showTogetherList = new ActionParallelList ();


				float delayIncr = 0;


				if(toPlayItem!=null)
				{
					// Moves the last word up by 1.32 over 0.18 s, relative to where it is, so it
					// makes room for the shop images and icon below.
					showTogetherList.Add (new PositionInterpolationRelative(toPlayItem.wordText.transform,new Vector3(0,1.32f,0),0.18f,Ease.InBackSuperSuperLight));
					delayIncr+=0.3f;
				}


				showTogetherList.AddWithDelay (shopList, delayIncr);
				delayIncr+=0.3f;
				showTogetherList.AddWithDelay(nswIcon.Show(),delayIncr);
				// Legal line parented to the camera at local (0,-1.94,8.33), so it stays fixed in
				// view after cameraShow moves the camera.
				TextObject nintendoTrademark = TextObject.GenerateObject (FontType.CorbertRegular);
				nintendoTrademark.name = "nintendo trademark"; 
				nintendoTrademark.text = "© 2018 Nintendo. Nintendo Switch and Nintendo eShop are trademarks of Nintendo";
				nintendoTrademark.textMesh.anchor = TextAnchor.MiddleCenter;

				nintendoTrademark.GenerateFadeMovementShow3 (0.2f,0.4f,Ease.OutQuad,Ease.OutQuad,Vector3.up*0.04f);
				nintendoTrademark.transform.SetParent (Camera.main.transform);
				nintendoTrademark.transform.localPosition = new Vector3 (0,-1.94f,8.33f);
				// Uses the palette's special RGB with alpha 0, so the line stays hidden until its
				// fade-in show runs.
				nintendoTrademark.color  = new Color (StyleManager.currentPalette.special.r,StyleManager.currentPalette.special.g,StyleManager.currentPalette.special.b,0);
				ActionList textList = new ActionList ();


				// Seeds the hide chain with the title: the first word step deactivates it, and
				// each later step deactivates the item shown just before it.
				GameObject previous = flatT.gameObject;

				float delay2 = 0;
				// Each entry becomes two sequential steps in textList: a parallel step that swaps
				// visibility and may shake the camera, then a wait for the entry's time. delay2
				// adds up those times so the main timeline knows when the sequence ends.
				for(int i=0;i<m_words.Count;i++)
				{
					ActionParallelList wordParallel = new ActionParallelList();
					if( previous!=null)
					{
						wordParallel.Add (new ActivateGameObject(previous,false));
					}

					 

					WordItem wi =  (m_words[i])as WordItem;
					// Matches only when the lowercased text is exactly "epic". "épica", "épique"
					// and "Epic Bosses" do not match, and texture items fail the cast and skip the
					// test.
					if(wi!=null && wi.wordText.text.ToLower().Equals("epic"))
					{
						// The shake is offset 0.02 s inside the step, so it starts just after the
						// word swap.
						wordParallel.AddWithDelay(new ShakeCameraAction(0.9f,80,0.05f),0.02f);
					}
					wordParallel.Add (new ActivateGameObject(m_words[i].gameObject,true));
					textList.Add ( wordParallel);
					textList.Add (new WaitAction(m_words[i].time));
					delay2+=m_words[i].time;
					previous = m_words[i].gameObject;
				}

				// From here delayIncr holds offsets on this list itself, not the showTogetherList
				// offsets used above.
				delayIncr = 0;

				// Running offsets: game start at 0, HackStuff at 2, camera at 2.8, title at 3.6,
				// then HackStuff2 and the word sequence together at 4.6.
				AddWithDelay (Game.Get().StartGame(), delayIncr);
				delayIncr+=1;
				delayIncr+=1;
				AddWithDelay (new DelegateAction(HackStuff) , delayIncr);
				delayIncr+=0.8f;
				AddWithDelay (cameraShow, delayIncr);
				delayIncr+=0.8f;
				AddWithDelay (showFlatHeroes, delayIncr);
				delayIncr+=1;

				AddWithDelay (new DelegateAction(HackStuff2),delayIncr);
				AddWithDelay(textList,delayIncr);
				// In the English demo, delay2 is 15.6, so the words end at 20.2. The Demo caption
				// then shows at 20.8 and the availability line at 21.4.
				delayIncr+=delay2;
				delayIncr+=0.6f;
				AddWithDelay(demoText.Show() ,delayIncr);
				delayIncr+=0.6f;
				AddWithDelay(availableText.Show() ,delayIncr);

				// With a toPlayItem, the closing group starts at 21.6 s in the English demo: the
				// slide at 21.6, the shop bag at 21.9, the shop text and icon at 22.2, and the
				// legal line at 22.5.
				delayIncr += 0.2f;
				AddWithDelay (showTogetherList, delayIncr);
				delayIncr+=0.9f;
				AddWithDelay (nintendoTrademark.Show (), delayIncr);

			}
		}
	}
}
