/*
 * A level-select screen for a racing game. Input handlers move a selected level index between 0
 * and the last unlocked level, change the player's car skin with the triggers, and on A either
 * start the chosen level or, for levels locked by trial mode, open the marketplace or the sign-in
 * screen. Each frame, StateSpecific draws the background, the level name and total points. It then
 * draws a carousel of the selected level and its two neighbours with medals, the best and target
 * times, a points lock and the current car, and advances the two frame counters that throttle
 * analog input. Begin and End resume and pause music around the screen's lifetime.
 */
using System;
namespace ObsaRa
{
	internal class ChooseLevelState : State
	{
		/// <summary>
		/// Index of the level in the centre of the carousel. The same index is used into the level
		/// list, the per-level progress data and the loaded levels. The input handlers clamp it to
		/// the range from 0 to NumberOfUnlockedLevels() - 1.
		/// </summary>
		private int m_iSelectedIndex;

		/// <summary>
		/// Frames since the last trigger-driven skin change. It is incremented once per
		/// StateSpecific call and reset to 0 on each change, so a held trigger changes the skin at
		/// most once every 11 frames.
		/// </summary>
		private int m_iFrameCountFromSwitchCar;

		/// <summary>
		/// Same throttle as the skin counter, but for left-stick level changes. D-pad presses
		/// ignore it because they arrive as discrete down events.
		/// </summary>
		private int m_iFrameCountFromSwitchLevel;

		/// <summary>
		/// Cached in Begin from the game object. Every draw method reads level data, progress and
		/// points through this field, so Begin must run before StateSpecific.
		/// </summary>
		private GameProgress m_xGameProgress;

		public override bool Input(int iControllerID, InputEvents eInputEvent)
		{
			switch (eInputEvent)
			{
			case InputEvents.ON_DPAD_LEFT_DOWN:
				this.m_xGame.m_xSoundBank.PlayCue("val2L");
				this.m_iSelectedIndex--;
				if (this.m_iSelectedIndex < 0)
				{
					this.m_iSelectedIndex = 0;
				}
				break;
			case InputEvents.ON_DPAD_RIGHT_DOWN:
				this.m_xGame.m_xSoundBank.PlayCue("val2R");
				this.m_iSelectedIndex++;
				// The right limit is the count of unlocked levels, not of all levels. Locked
				// levels can be previewed on screen but never selected.
				if (this.m_iSelectedIndex > this.m_xGameProgress.NumberOfUnlockedLevels() - 1)
				{
					this.m_iSelectedIndex = this.m_xGameProgress.NumberOfUnlockedLevels() - 1;
				}
				break;
			case InputEvents.ON_BUTTON_A_DOWN:
				// The full game can load any selected level. Trial mode allows only indices 0 to
				// 4, and these are the same cards that DrawLevels leaves without the Unavailable
				// overlay.
				if (!Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode || this.m_iSelectedIndex < 5)
				{
					this.m_xGame.m_iLevelToLoad = this.m_iSelectedIndex;
					this.m_xGame.m_xSoundBank.PlayCue("OK3");
					this.m_xGame.m_xStateManager.ChangeState("LoadLevelState");
					// Every player slot is emptied and then only the controller that pressed A is
					// joined into slot 0, so the loaded level always starts with that one player.
					for (int i = 0; i < Defines.MAX_NUMBER_OF_PLAYERS; i++)
					{
						this.m_xGame.m_xPlayerManager.LeaveGame(i);
					}
					this.m_xGame.m_xPlayerManager.JoinGame(iControllerID, 0);
				}
				else if (iControllerID == 0)
				{
					// Trial-locked selection: the pressing controller's id is mapped to the
					// matching PlayerIndex. That player gets the marketplace if allowed to buy;
					// otherwise the sign-in guide opens with one pane for online profiles. The
					// same four-way pattern repeats for ids 0 to 3, and any other id does nothing.
					try
					{
						if (HelperFunctions.CanPlayerBuyGame(Microsoft.Xna.Framework.PlayerIndex.One))
						{
							Microsoft.Xna.Framework.GamerServices.Guide.ShowMarketplace(Microsoft.Xna.Framework.PlayerIndex.One);
						}
						else
						{
							Microsoft.Xna.Framework.GamerServices.Guide.ShowSignIn(1, true);
						}
					}
					catch (Microsoft.Xna.Framework.GamerServices.GamerPrivilegeException)
					{
						Microsoft.Xna.Framework.GamerServices.Guide.ShowSignIn(1, true);
					}
				}
				else if (iControllerID == 1)
				{
					try
					{
						if (HelperFunctions.CanPlayerBuyGame(Microsoft.Xna.Framework.PlayerIndex.Two))
						{
							Microsoft.Xna.Framework.GamerServices.Guide.ShowMarketplace(Microsoft.Xna.Framework.PlayerIndex.Two);
						}
						else
						{
							Microsoft.Xna.Framework.GamerServices.Guide.ShowSignIn(1, true);
						}
					}
					catch (Microsoft.Xna.Framework.GamerServices.GamerPrivilegeException)
					{
						Microsoft.Xna.Framework.GamerServices.Guide.ShowSignIn(1, true);
					}
				}
				else if (iControllerID == 2)
				{
					try
					{
						if (HelperFunctions.CanPlayerBuyGame(Microsoft.Xna.Framework.PlayerIndex.Three))
						{
							Microsoft.Xna.Framework.GamerServices.Guide.ShowMarketplace(Microsoft.Xna.Framework.PlayerIndex.Three);
						}
						else
						{
							Microsoft.Xna.Framework.GamerServices.Guide.ShowSignIn(1, true);
						}
					}
					catch (Microsoft.Xna.Framework.GamerServices.GamerPrivilegeException)
					{
						Microsoft.Xna.Framework.GamerServices.Guide.ShowSignIn(1, true);
					}
				}
				else if (iControllerID == 3)
				{
					try
					{
						if (HelperFunctions.CanPlayerBuyGame(Microsoft.Xna.Framework.PlayerIndex.Four))
						{
							Microsoft.Xna.Framework.GamerServices.Guide.ShowMarketplace(Microsoft.Xna.Framework.PlayerIndex.Four);
						}
						else
						{
							Microsoft.Xna.Framework.GamerServices.Guide.ShowSignIn(1, true);
						}
					}
					catch (Microsoft.Xna.Framework.GamerServices.GamerPrivilegeException)
					{
						Microsoft.Xna.Framework.GamerServices.Guide.ShowSignIn(1, true);
					}
				}
				break;
			// Returns to the main menu without touching m_iLevelToLoad, so Begin restores the same
			// selection on the next visit.
			case InputEvents.ON_BUTTON_B_DOWN:
				this.m_xGame.m_xSoundBank.PlayCue("back");
				this.m_xGame.m_xStateManager.ChangeState("MainMenuState");
				break;
			}
			// All three overloads report the event as handled whatever it was, including event
			// types they ignore.
			return true;
		}

		public override bool Input(int iControllerID, InputEvents eInputEvent, Microsoft.Xna.Framework.Vector2 vValue)
		{
			switch (eInputEvent)
			{
			case InputEvents.CONTROLLER_LEFT_STICK:
				if (vValue.X < -0.5f)
				{
					if (this.m_iFrameCountFromSwitchLevel > 10)
					{
						this.m_xGame.m_xSoundBank.PlayCue("val2L");
						this.m_iSelectedIndex--;
						if (this.m_iSelectedIndex < 0)
						{
							this.m_iSelectedIndex = 0;
						}
						// The counter resets only when a move actually happens. A stick held past
						// the threshold moves again as soon as the counter exceeds 10.
						this.m_iFrameCountFromSwitchLevel = 0;
					}
				}
				else if (vValue.X > 0.5f && this.m_iFrameCountFromSwitchLevel > 10)
				{
					this.m_xGame.m_xSoundBank.PlayCue("val2R");
					this.m_iSelectedIndex++;
					if (this.m_iSelectedIndex > this.m_xGameProgress.NumberOfUnlockedLevels() - 1)
					{
						this.m_iSelectedIndex = this.m_xGameProgress.NumberOfUnlockedLevels() - 1;
					}
					this.m_iFrameCountFromSwitchLevel = 0;
				}
				break;
			}
			return true;
		}

		public override bool Input(int iControllerID, InputEvents eInputEvent, float fValue)
		{
			switch (eInputEvent)
			{
			case InputEvents.CONTROLLER_RT:
				if (fValue > 0.5f && this.m_iFrameCountFromSwitchCar > 10)
				{
					this.m_xGame.m_xSoundBank.PlayCue("GasaTill");
					this.SwitchCarUp();
					this.m_iFrameCountFromSwitchCar = 0;
				}
				break;
			case InputEvents.CONTROLLER_LT:
				if (fValue > 0.5f && this.m_iFrameCountFromSwitchCar > 10)
				{
					this.m_xGame.m_xSoundBank.PlayCue("GasaTill");
					this.SwitchCarDown();
					this.m_iFrameCountFromSwitchCar = 0;
				}
				break;
			}
			return true;
		}

		public override bool Begin()
		{
			this.m_xGameProgress = this.m_xGame.m_xGameProgress;
			this.m_iSelectedIndex = this.m_xGame.m_iLevelToLoad;
			this.m_xGame.m_xMusic.Resume();
			this.m_xGame.m_xEntityManager.Clear();
			return true;
		}

		/// <summary>
		/// Draws the three-card carousel. Positions are written in design units and scaled to the
		/// current screen by ScreenRect size divided by iScreenMaxSize, using integer division. For
		/// example, 225 at width 1280 and max 1920 gives 225*1280/1920 = 150 pixels. Card sizes of
		/// 450x225 are not scaled.
		/// </summary>
		private void DrawLevels()
		{
			Texture unavailableTexture = this.m_xGame.m_xTextureManager.GetTexture("Unavailable");
			Microsoft.Xna.Framework.Rectangle safeArea = this.m_xGame.m_xGUIManager.SafeArea;
			Microsoft.Xna.Framework.Graphics.Texture2D levelTexture = this.m_xGame.m_xTextureManager.GetTexture(this.m_xGameProgress.m_xLevelList.m_axLevelData[this.m_iSelectedIndex].sName).m_xTexture;
			// The centre card spans -225 to +225 design units around the safe-area centre. The
			// neighbours start at -700 and +250, which leaves a 25-unit gap on each side at full
			// scale.
			Microsoft.Xna.Framework.Rectangle rectangle = new Microsoft.Xna.Framework.Rectangle(safeArea.Center.X - 225 * this.m_xGame.m_xScreenRect.Width / this.m_xGame.m_iScreenMaxSizeX, safeArea.Top + 100 * this.m_xGame.m_xScreenRect.Height / this.m_xGame.m_iScreenMaxSizeY, 450, 225);
			this.m_xGame.m_xGUIManager.DrawImage(levelTexture, rectangle, Microsoft.Xna.Framework.Color.White);
			// In trial mode the Unavailable image is laid over any card with index above 4. This
			// matches the index < 5 rule that the A handler uses.
			if (Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode && this.m_iSelectedIndex > 4)
			{
				this.m_xGame.m_xGUIManager.DrawImage(unavailableTexture.m_xTexture, rectangle, Microsoft.Xna.Framework.Color.White);
			}
			// The selection frame grows the card by 5 pixels on every side: 450x225 at (x, y)
			// becomes 460x235 at (x-5, y-5). It is drawn after the card so it sits on top.
			rectangle.Width += 10;
			rectangle.Height += 10;
			rectangle.X -= 5;
			rectangle.Y -= 5;
			Microsoft.Xna.Framework.Graphics.Texture2D frameTexture = this.m_xGame.m_xTextureManager.GetTexture("SelectionFrame").m_xTexture;
			this.m_xGame.m_xGUIManager.DrawImage(frameTexture, rectangle, Microsoft.Xna.Framework.Color.White);
			if (this.m_iSelectedIndex > 0)
			{
				Microsoft.Xna.Framework.Graphics.Texture2D previousTexture = this.m_xGame.m_xTextureManager.GetTexture(this.m_xGameProgress.m_xLevelList.m_axLevelData[this.m_iSelectedIndex - 1].sName).m_xTexture;
				Microsoft.Xna.Framework.Rectangle previousRect = new Microsoft.Xna.Framework.Rectangle(safeArea.Center.X - 700 * this.m_xGame.m_xScreenRect.Width / this.m_xGame.m_iScreenMaxSizeX, safeArea.Top + 100 * this.m_xGame.m_xScreenRect.Height / this.m_xGame.m_iScreenMaxSizeY, 450, 225);
				// Neighbour cards are tinted with alpha 125 out of 255, drawing them at roughly
				// half opacity so the selected card stands out.
				this.m_xGame.m_xGUIManager.DrawImage(previousTexture, previousRect, new Microsoft.Xna.Framework.Color(255, 255, 255, 125));
				if (Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode && this.m_iSelectedIndex - 1 > 4)
				{
					this.m_xGame.m_xGUIManager.DrawImage(unavailableTexture.m_xTexture, previousRect, Microsoft.Xna.Framework.Color.White);
				}
			}
			// The next card is bounded by the full level count, not by the unlocked count. The
			// first locked level is still shown as a preview, and DrawLock places its points
			// requirement on top.
			if (this.m_iSelectedIndex + 1 < this.m_xGameProgress.m_xLevelList.m_axLevelData.Count)
			{
				Microsoft.Xna.Framework.Graphics.Texture2D nextTexture = this.m_xGame.m_xTextureManager.GetTexture(this.m_xGameProgress.m_xLevelList.m_axLevelData[this.m_iSelectedIndex + 1].sName).m_xTexture;
				Microsoft.Xna.Framework.Rectangle nextRect = new Microsoft.Xna.Framework.Rectangle(safeArea.Center.X + 250 * this.m_xGame.m_xScreenRect.Width / this.m_xGame.m_iScreenMaxSizeX, safeArea.Top + 100 * this.m_xGame.m_xScreenRect.Height / this.m_xGame.m_iScreenMaxSizeY, 450, 225);
				this.m_xGame.m_xGUIManager.DrawImage(nextTexture, nextRect, new Microsoft.Xna.Framework.Color(255, 255, 255, 125));
				if (Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode && this.m_iSelectedIndex + 1 > 4)
				{
					this.m_xGame.m_xGUIManager.DrawImage(unavailableTexture.m_xTexture, nextRect, Microsoft.Xna.Framework.Color.White);
				}
			}
		}

		/// <summary>
		/// Draws medal and secret icons above each visible card, at the same horizontal offsets
		/// DrawLevels uses. Medals appear only for cleared levels, and the secret icon sits 75
		/// design units to the right of the medal.
		/// </summary>
		private void DrawMedals()
		{
			Microsoft.Xna.Framework.Rectangle safeArea = this.m_xGame.m_xGUIManager.SafeArea;
			Microsoft.Xna.Framework.Graphics.Texture2D bronzeMedalTexture = this.m_xGame.m_xTextureManager.GetTexture("bronze").m_xTexture;
			Microsoft.Xna.Framework.Graphics.Texture2D silverMedalTexture = this.m_xGame.m_xTextureManager.GetTexture("silver").m_xTexture;
			Microsoft.Xna.Framework.Graphics.Texture2D goldMedalTexture = this.m_xGame.m_xTextureManager.GetTexture("Gold").m_xTexture;
			Microsoft.Xna.Framework.Graphics.Texture2D secretTexture = this.m_xGame.m_xTextureManager.GetTexture("Secret01").m_xTexture;
			if (this.m_xGameProgress.m_xProgress.m_axProgressLevelData[this.m_iSelectedIndex].bHasClearedLevel)
			{
				ProgressLevelData progressLevelData = this.m_xGameProgress.m_xProgress.m_axProgressLevelData[this.m_iSelectedIndex];
				Level level = this.m_xGameProgress.m_axLevels[this.m_iSelectedIndex];
				// The thresholds are checked from gold down with a strict less-than, so the best
				// medal earned wins. For example, with gold 60, silver 75 and bronze 90, a best
				// time of 70 gets silver. A time exactly equal to 60 also gets silver, and a time
				// of 90 or more gets no medal.
				if (progressLevelData.fBestTime < level.m_xLevelData.m_fGoldTime)
				{
					this.m_xGame.m_xGUIManager.DrawImage(goldMedalTexture, new Microsoft.Xna.Framework.Point(safeArea.Center.X - 225 * this.m_xGame.m_xScreenRect.Width / this.m_xGame.m_iScreenMaxSizeX, safeArea.Top + 40 * this.m_xGame.m_xScreenRect.Height / this.m_xGame.m_iScreenMaxSizeY), Microsoft.Xna.Framework.Color.White);
				}
				else if (progressLevelData.fBestTime < level.m_xLevelData.m_fSilverTime)
				{
					this.m_xGame.m_xGUIManager.DrawImage(silverMedalTexture, new Microsoft.Xna.Framework.Point(safeArea.Center.X - 225 * this.m_xGame.m_xScreenRect.Width / this.m_xGame.m_iScreenMaxSizeX, safeArea.Top + 40 * this.m_xGame.m_xScreenRect.Height / this.m_xGame.m_iScreenMaxSizeY), Microsoft.Xna.Framework.Color.White);
				}
				else if (progressLevelData.fBestTime < level.m_xLevelData.m_fBronsTime)
				{
					this.m_xGame.m_xGUIManager.DrawImage(bronzeMedalTexture, new Microsoft.Xna.Framework.Point(safeArea.Center.X - 225 * this.m_xGame.m_xScreenRect.Width / this.m_xGame.m_iScreenMaxSizeX, safeArea.Top + 40 * this.m_xGame.m_xScreenRect.Height / this.m_xGame.m_iScreenMaxSizeY), Microsoft.Xna.Framework.Color.White);
				}
			}
			if (this.m_xGameProgress.m_xProgress.m_axProgressLevelData[this.m_iSelectedIndex].bHasFoundSecret)
			{
				this.m_xGame.m_xGUIManager.DrawImage(secretTexture, new Microsoft.Xna.Framework.Point(safeArea.Center.X - 150 * this.m_xGame.m_xScreenRect.Width / this.m_xGame.m_iScreenMaxSizeX, safeArea.Top + 40 * this.m_xGame.m_xScreenRect.Height / this.m_xGame.m_iScreenMaxSizeY), Microsoft.Xna.Framework.Color.White);
			}
			if (this.m_iSelectedIndex > 0)
			{
				if (this.m_xGameProgress.m_xProgress.m_axProgressLevelData[this.m_iSelectedIndex - 1].bHasClearedLevel)
				{
					ProgressLevelData previousProgressLevelData = this.m_xGameProgress.m_xProgress.m_axProgressLevelData[this.m_iSelectedIndex - 1];
					Level previousLevel = this.m_xGameProgress.m_axLevels[this.m_iSelectedIndex - 1];
					if (previousProgressLevelData.fBestTime < previousLevel.m_xLevelData.m_fGoldTime)
					{
						this.m_xGame.m_xGUIManager.DrawImage(goldMedalTexture, new Microsoft.Xna.Framework.Point(safeArea.Center.X - 700 * this.m_xGame.m_xScreenRect.Width / this.m_xGame.m_iScreenMaxSizeX, safeArea.Top + 40 * this.m_xGame.m_xScreenRect.Height / this.m_xGame.m_iScreenMaxSizeY), Microsoft.Xna.Framework.Color.White);
					}
					else if (previousProgressLevelData.fBestTime < previousLevel.m_xLevelData.m_fSilverTime)
					{
						this.m_xGame.m_xGUIManager.DrawImage(silverMedalTexture, new Microsoft.Xna.Framework.Point(safeArea.Center.X - 700 * this.m_xGame.m_xScreenRect.Width / this.m_xGame.m_iScreenMaxSizeX, safeArea.Top + 40 * this.m_xGame.m_xScreenRect.Height / this.m_xGame.m_iScreenMaxSizeY), Microsoft.Xna.Framework.Color.White);
					}
					else if (previousProgressLevelData.fBestTime < previousLevel.m_xLevelData.m_fBronsTime)
					{
						this.m_xGame.m_xGUIManager.DrawImage(bronzeMedalTexture, new Microsoft.Xna.Framework.Point(safeArea.Center.X - 700 * this.m_xGame.m_xScreenRect.Width / this.m_xGame.m_iScreenMaxSizeX, safeArea.Top + 40 * this.m_xGame.m_xScreenRect.Height / this.m_xGame.m_iScreenMaxSizeY), Microsoft.Xna.Framework.Color.White);
					}
				}
				if (this.m_xGameProgress.m_xProgress.m_axProgressLevelData[this.m_iSelectedIndex - 1].bHasFoundSecret)
				{
					this.m_xGame.m_xGUIManager.DrawImage(secretTexture, new Microsoft.Xna.Framework.Point(safeArea.Center.X - 625 * this.m_xGame.m_xScreenRect.Width / this.m_xGame.m_iScreenMaxSizeX, safeArea.Top + 40 * this.m_xGame.m_xScreenRect.Height / this.m_xGame.m_iScreenMaxSizeY), Microsoft.Xna.Framework.Color.White);
				}
			}
			// Unlike DrawLevels, the next card's icons are bounded by the unlocked count, so a
			// locked preview card shows no medal or secret.
			if (this.m_iSelectedIndex + 1 < this.m_xGameProgress.NumberOfUnlockedLevels())
			{
				if (this.m_xGameProgress.m_xProgress.m_axProgressLevelData[this.m_iSelectedIndex + 1].bHasClearedLevel)
				{
					ProgressLevelData nextProgressLevelData = this.m_xGameProgress.m_xProgress.m_axProgressLevelData[this.m_iSelectedIndex + 1];
					Level nextLevel = this.m_xGameProgress.m_axLevels[this.m_iSelectedIndex + 1];
					if (nextProgressLevelData.fBestTime < nextLevel.m_xLevelData.m_fGoldTime)
					{
						this.m_xGame.m_xGUIManager.DrawImage(goldMedalTexture, new Microsoft.Xna.Framework.Point(safeArea.Center.X + 250 * this.m_xGame.m_xScreenRect.Width / this.m_xGame.m_iScreenMaxSizeX, safeArea.Top + 40 * this.m_xGame.m_xScreenRect.Height / this.m_xGame.m_iScreenMaxSizeY), Microsoft.Xna.Framework.Color.White);
					}
					else if (nextProgressLevelData.fBestTime < nextLevel.m_xLevelData.m_fSilverTime)
					{
						this.m_xGame.m_xGUIManager.DrawImage(silverMedalTexture, new Microsoft.Xna.Framework.Point(safeArea.Center.X + 250 * this.m_xGame.m_xScreenRect.Width / this.m_xGame.m_iScreenMaxSizeX, safeArea.Top + 40 * this.m_xGame.m_xScreenRect.Height / this.m_xGame.m_iScreenMaxSizeY), Microsoft.Xna.Framework.Color.White);
					}
					else if (nextProgressLevelData.fBestTime < nextLevel.m_xLevelData.m_fBronsTime)
					{
						this.m_xGame.m_xGUIManager.DrawImage(bronzeMedalTexture, new Microsoft.Xna.Framework.Point(safeArea.Center.X + 250 * this.m_xGame.m_xScreenRect.Width / this.m_xGame.m_iScreenMaxSizeX, safeArea.Top + 40 * this.m_xGame.m_xScreenRect.Height / this.m_xGame.m_iScreenMaxSizeY), Microsoft.Xna.Framework.Color.White);
					}
				}
				if (this.m_xGameProgress.m_xProgress.m_axProgressLevelData[this.m_iSelectedIndex + 1].bHasFoundSecret)
				{
					this.m_xGame.m_xGUIManager.DrawImage(secretTexture, new Microsoft.Xna.Framework.Point(safeArea.Center.X + 325 * this.m_xGame.m_xScreenRect.Width / this.m_xGame.m_iScreenMaxSizeX, safeArea.Top + 40 * this.m_xGame.m_xScreenRect.Height / this.m_xGame.m_iScreenMaxSizeY), Microsoft.Xna.Framework.Color.White);
				}
			}
		}

		/// <summary>
		/// Draws the selected level's best time, followed by three rows that each pair a medal icon
		/// with its target time. The icons sit at 440, 510 and 580 design units below the safe-area
		/// top, and each time label is 30 units lower. Uncleared levels show dashes in place of a
		/// best time.
		/// </summary>
		private void DrawTime()
		{
			Microsoft.Xna.Framework.Rectangle safeArea = this.m_xGame.m_xGUIManager.SafeArea;
			Microsoft.Xna.Framework.Graphics.Texture2D bronzeMedalTexture = this.m_xGame.m_xTextureManager.GetTexture("bronze").m_xTexture;
			Microsoft.Xna.Framework.Graphics.Texture2D silverMedalTexture = this.m_xGame.m_xTextureManager.GetTexture("silver").m_xTexture;
			Microsoft.Xna.Framework.Graphics.Texture2D goldMedalTexture = this.m_xGame.m_xTextureManager.GetTexture("Gold").m_xTexture;
			if (this.m_xGameProgress.m_xProgress.m_axProgressLevelData[this.m_iSelectedIndex].bHasClearedLevel)
			{
				this.m_xGame.m_xGUIManager.DrawString("Best Time: " + HelperFunctions.ConvertTimeToString(this.m_xGameProgress.m_xProgress.m_axProgressLevelData[this.m_iSelectedIndex].fBestTime), new Microsoft.Xna.Framework.Vector2(safeArea.Center.X, safeArea.Top + 410 * this.m_xGame.m_xScreenRect.Height / this.m_xGame.m_iScreenMaxSizeY), Microsoft.Xna.Framework.Color.White, Alignment.Center, 1f);
			}
			else
			{
				this.m_xGame.m_xGUIManager.DrawString("Best Time: ---", new Microsoft.Xna.Framework.Vector2(safeArea.Center.X, safeArea.Top + 410 * this.m_xGame.m_xScreenRect.Height / this.m_xGame.m_iScreenMaxSizeY), Microsoft.Xna.Framework.Color.White, Alignment.Center, 1f);
			}
			this.m_xGame.m_xGUIManager.DrawImage(goldMedalTexture, new Microsoft.Xna.Framework.Point(safeArea.Center.X - 225 * this.m_xGame.m_xScreenRect.Width / this.m_xGame.m_iScreenMaxSizeX, safeArea.Top + 440 * this.m_xGame.m_xScreenRect.Height / this.m_xGame.m_iScreenMaxSizeY), Microsoft.Xna.Framework.Color.White);
			this.m_xGame.m_xGUIManager.DrawString(HelperFunctions.ConvertTimeToString(this.m_xGameProgress.m_axLevels[this.m_iSelectedIndex].m_xLevelData.m_fGoldTime), new Microsoft.Xna.Framework.Vector2(safeArea.Center.X, safeArea.Top + 470 * this.m_xGame.m_xScreenRect.Height / this.m_xGame.m_iScreenMaxSizeY), Microsoft.Xna.Framework.Color.White, Alignment.Center, 1f);
			this.m_xGame.m_xGUIManager.DrawImage(silverMedalTexture, new Microsoft.Xna.Framework.Point(safeArea.Center.X - 225 * this.m_xGame.m_xScreenRect.Width / this.m_xGame.m_iScreenMaxSizeX, safeArea.Top + 510 * this.m_xGame.m_xScreenRect.Height / this.m_xGame.m_iScreenMaxSizeY), Microsoft.Xna.Framework.Color.White);
			this.m_xGame.m_xGUIManager.DrawString(HelperFunctions.ConvertTimeToString(this.m_xGameProgress.m_axLevels[this.m_iSelectedIndex].m_xLevelData.m_fSilverTime), new Microsoft.Xna.Framework.Vector2(safeArea.Center.X, safeArea.Top + 540 * this.m_xGame.m_xScreenRect.Height / this.m_xGame.m_iScreenMaxSizeY), Microsoft.Xna.Framework.Color.White, Alignment.Center, 1f);
			this.m_xGame.m_xGUIManager.DrawImage(bronzeMedalTexture, new Microsoft.Xna.Framework.Point(safeArea.Center.X - 225 * this.m_xGame.m_xScreenRect.Width / this.m_xGame.m_iScreenMaxSizeX, safeArea.Top + 580 * this.m_xGame.m_xScreenRect.Height / this.m_xGame.m_iScreenMaxSizeY), Microsoft.Xna.Framework.Color.White);
			this.m_xGame.m_xGUIManager.DrawString(HelperFunctions.ConvertTimeToString(this.m_xGameProgress.m_axLevels[this.m_iSelectedIndex].m_xLevelData.m_fBronsTime), new Microsoft.Xna.Framework.Vector2(safeArea.Center.X, safeArea.Top + 610 * this.m_xGame.m_xScreenRect.Height / this.m_xGame.m_iScreenMaxSizeY), Microsoft.Xna.Framework.Color.White, Alignment.Center, 1f);
		}

		/// <summary>
		/// Shows a lock over the right-hand card when the level after the selection needs more
		/// points than GetPoints returns. The required points are drawn under the lock. The bounds
		/// check comes first in the condition, so the index+1 lookup never runs past the last
		/// level.
		/// </summary>
		private void DrawLock()
		{
			if (this.m_iSelectedIndex + 1 < this.m_xGameProgress.m_xLevelList.m_axLevelData.Count && this.m_xGameProgress.m_xLevelList.m_axLevelData[this.m_iSelectedIndex + 1].iPoints > this.m_xGameProgress.GetPoints())
			{
				Microsoft.Xna.Framework.Rectangle safeArea = this.m_xGame.m_xGUIManager.SafeArea;
				Microsoft.Xna.Framework.Graphics.Texture2D lockTexture = this.m_xGame.m_xTextureManager.GetTexture("Lock").m_xTexture;
				Microsoft.Xna.Framework.Rectangle destPos = new Microsoft.Xna.Framework.Rectangle(safeArea.Center.X + 350 * this.m_xGame.m_xScreenRect.Width / this.m_xGame.m_iScreenMaxSizeX, safeArea.Top + 125 * this.m_xGame.m_xScreenRect.Height / this.m_xGame.m_iScreenMaxSizeY, 250, 150);
				this.m_xGame.m_xGUIManager.DrawImage(lockTexture, destPos, Microsoft.Xna.Framework.Color.White);
				this.m_xGame.m_xGUIManager.DrawString(this.m_xGameProgress.m_xLevelList.m_axLevelData[this.m_iSelectedIndex + 1].iPoints.ToString(), new Microsoft.Xna.Framework.Vector2(safeArea.Center.X + 450 * this.m_xGame.m_xScreenRect.Width / this.m_xGame.m_iScreenMaxSizeX, safeArea.Top + 300 * this.m_xGame.m_xScreenRect.Height / this.m_xGame.m_iScreenMaxSizeY), Microsoft.Xna.Framework.Color.White, Alignment.Center, 1f);
			}
		}

		/// <summary>
		/// Draws the current car skin texture, looked up by name from m_iCarSkin, with the left and
		/// right trigger prompts on either side as a hint for changing skins.
		/// </summary>
		private void DrawCarSkin()
		{
			Microsoft.Xna.Framework.Rectangle safeArea = this.m_xGame.m_xGUIManager.SafeArea;
			Microsoft.Xna.Framework.Graphics.Texture2D carTexture = this.m_xGame.m_xTextureManager.GetTexture("Car" + this.m_xGame.m_iCarSkin.ToString()).m_xTexture;
			Microsoft.Xna.Framework.Graphics.Texture2D leftTriggerTexture = this.m_xGame.m_xTextureManager.GetTexture("xboxControllerLeftTrigger").m_xTexture;
			Microsoft.Xna.Framework.Graphics.Texture2D rightTriggerTexture = this.m_xGame.m_xTextureManager.GetTexture("xboxControllerRightTrigger").m_xTexture;
			Microsoft.Xna.Framework.Rectangle destPos = default(Microsoft.Xna.Framework.Rectangle);
			destPos.X = this.GetCenter(carTexture).X;
			destPos.Y = this.GetCenter(carTexture).Y;
			// The Y from GetCenter is replaced by a fixed 800 design units scaled to screen
			// height. At height 720 and max 1080 that is 800*720/1080 = 533. Only the centred X is
			// kept.
			destPos.Y = 800 * this.m_xGame.m_xScreenRect.Height / this.m_xGame.m_iScreenMaxSizeY;
			destPos.Width = carTexture.Width;
			// The drawn height is stretched to h + h/2 - h/5 using integer halves and fifths. A
			// 100-pixel texture is drawn 100+50-20 = 130 pixels tall, while the width stays at the
			// texture's own width.
			destPos.Height = carTexture.Height + carTexture.Height / 2 - carTexture.Height / 5;
			this.m_xGame.m_xGUIManager.DrawImage(carTexture, destPos, Microsoft.Xna.Framework.Color.White);
			// Both prompts are lifted by an eighth of the left trigger's height from the car's top
			// edge. The right prompt uses the same offset, which keeps the two prompts level.
			this.m_xGame.m_xGUIManager.DrawImage(leftTriggerTexture, new Microsoft.Xna.Framework.Point(safeArea.Center.X - 250 * this.m_xGame.m_xScreenRect.Width / this.m_xGame.m_iScreenMaxSizeX, destPos.Y - leftTriggerTexture.Height / 8), Microsoft.Xna.Framework.Color.White);
			this.m_xGame.m_xGUIManager.DrawImage(rightTriggerTexture, new Microsoft.Xna.Framework.Point(safeArea.Center.X + 150 * this.m_xGame.m_xScreenRect.Width / this.m_xGame.m_iScreenMaxSizeX, destPos.Y - leftTriggerTexture.Height / 8), Microsoft.Xna.Framework.Color.White);
		}

		public override bool StateSpecific()
		{
			this.m_xGame.m_xGUIManager.DrawImage(this.m_xGame.m_xTextureManager.GetTexture("background").m_xTexture, this.GetCenter(this.m_xGame.m_xTextureManager.GetTexture("background").m_xTexture), Microsoft.Xna.Framework.Color.White);
			this.m_xGame.m_xGUIManager.DrawString(this.m_xGameProgress.GetProgress().m_axLevelData[this.m_iSelectedIndex].sName, new Microsoft.Xna.Framework.Vector2(this.m_xGame.m_xGUIManager.SafeArea.Center.X, this.m_xGame.m_xGUIManager.SafeArea.Top + 360 * this.m_xGame.m_xScreenRect.Height / this.m_xGame.m_iScreenMaxSizeY), Microsoft.Xna.Framework.Color.White, Alignment.Center, 1f);
			this.m_xGame.m_xGUIManager.DrawString("  Total Points " + this.m_xGameProgress.GetPoints().ToString(), new Microsoft.Xna.Framework.Vector2(this.m_xGame.m_xGUIManager.SafeArea.Left, this.m_xGame.m_xGUIManager.SafeArea.Bottom), Microsoft.Xna.Framework.Color.White, Alignment.Bottom, 1f);
			this.DrawLevels();
			this.DrawMedals();
			this.DrawTime();
			this.DrawLock();
			this.DrawCarSkin();
			// The throttle counters advance only here, once per frame. Analog input is therefore
			// limited by rendered frames rather than elapsed time.
			this.m_iFrameCountFromSwitchCar++;
			this.m_iFrameCountFromSwitchLevel++;
			return true;
		}

		private void SwitchCarDown()
		{
			this.m_xGame.m_iCarSkin--;
			if (this.m_xGame.m_iCarSkin < 0)
			{
				this.m_xGame.m_iCarSkin = 26;
			}
			if (this.m_xGame.m_iCarSkin < 2)
			{
				return;
			}
			if (this.m_xGame.m_iCarSkin == 26)
			{
				GameProgress.Progress progress = this.m_xGameProgress.GetProgress();
				// The loop stops at Count - 1, so the final level's time is not part of the
				// skin-26 test. One level slower than gold is enough to skip skin 26, and the
				// break prevents more than one further step.
				for (int i = 0; i < this.m_xGameProgress.m_axLevels.Count - 1; i++)
				{
					if (progress.m_axProgressLevelData[i].fBestTime > this.m_xGameProgress.m_axLevels[i].m_xLevelData.m_fGoldTime)
					{
						this.SwitchCarDown();
						break;
					}
				}
				return;
			}
			if (!this.m_xGameProgress.HasFoundSecret(this.m_xGame.m_iCarSkin - 2))
			{
				this.SwitchCarDown();
			}
		}

		private void SwitchCarUp()
		{
			this.m_xGame.m_iCarSkin++;
			this.m_xGame.m_iCarSkin %= 27;
			if (this.m_xGame.m_iCarSkin < 2)
			{
				return;
			}
			if (this.m_xGame.m_iCarSkin == 26)
			{
				GameProgress.Progress progress = this.m_xGameProgress.GetProgress();
				for (int i = 0; i < this.m_xGameProgress.m_axLevels.Count - 1; i++)
				{
					if (progress.m_axProgressLevelData[i].fBestTime > this.m_xGameProgress.m_axLevels[i].m_xLevelData.m_fGoldTime)
					{
						this.SwitchCarUp();
						break;
					}
				}
				return;
			}
			if (!this.m_xGameProgress.HasFoundSecret(this.m_xGame.m_iCarSkin - 2))
			{
				this.SwitchCarUp();
			}
		}

		public override bool End()
		{
			this.m_xGame.m_xMusic.Pause();
			return true;
		}

		/// <summary>
		/// Returns the top-left point that centres a texture on the full screen rectangle, not the
		/// safe area. The texture size is scaled like other design units before half of it is
		/// subtracted. Example: a 400x200 texture on a 1280x720 screen with max 1920x1080 scales to
		/// 266x133, because the integer division truncates. Subtracting half from the centre (640,
		/// 360) gives (507, 293.5), and the cast truncates that to (507, 293).
		/// </summary>
		public Microsoft.Xna.Framework.Point GetCenter(Microsoft.Xna.Framework.Graphics.Texture2D xTexture)
		{
			Microsoft.Xna.Framework.Vector2 center = new Microsoft.Xna.Framework.Vector2(this.m_xGame.m_xScreenRect.Center.X, this.m_xGame.m_xScreenRect.Center.Y);
			Microsoft.Xna.Framework.Vector2 scaledSize = default(Microsoft.Xna.Framework.Vector2);
			scaledSize.X = xTexture.Width * this.m_xGame.m_xScreenRect.Width / this.m_xGame.m_iScreenMaxSizeX;
			scaledSize.Y = xTexture.Height * this.m_xGame.m_xScreenRect.Height / this.m_xGame.m_iScreenMaxSizeY;
			center -= scaledSize / 2f;
			return new Microsoft.Xna.Framework.Point((int)center.X, (int)center.Y);
		}
	}
}
