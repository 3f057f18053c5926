/*
 * Keeps up to four card-animation slots in the Animations array, plus the card size, rotation,
 * tint, viewport and callback settings they use. Every start method (StartMoveCards,
 * MoveCardBetweenGroups, FanCards, SwapCardsAnimated, BeginAnimation, and the
 * PrepareAnimation/AddCardToAnimation/StartPrepared sequence) writes into the slot chosen by
 * cardIndex through SetAnimationIndex. A start method refuses to run if that slot is already
 * locked, fills one CardData per card with snapshots of the source and target state, then calls
 * StartAnimation. StartAnimation works out start and end positions and angles and locks the slot.
 * UpdateAll or UpdateAnimation then advances each locked slot on every call, and StopAnimation
 * frees the slot and fires the stored callbacks.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Utilities;
using App.Core;
using Engine;

namespace CardsCore
{
	public partial class Cards
	{
		/// <summary>
		/// Resets every setting to its default, then rebuilds the four animation slots through
		/// InitAnimations before the Reset calls run. StackPadding starts at 0.5 on each axis,
		/// which is half the default StackScale of 1 and matches what SetCardSize would derive.
		/// </summary>
		public void InitCards()
		{
			isFlipped = false ;
			dragState = null ;
			hoverState = null ;
			UseModels = false ;
			StackScale = new Vector3(1.0f) ;
			StackPadding = new Vector3(0.5f, 0.5f, 0.5f) ;
			StackScaleFactor = new Vector3(1.0f, 1.0f, 1.0f) ;
			UseAlphaBlend = false ;
			LoadFilter = App.Widgets.Texture.RenderPass.Default ;
			IsReady = false ;
			viewport = null ;
			isSelected = false ;
			dealDelay = 0f ;
			isDealing = false ;
			fadeTime = 0f ;
			isFading = false ;
			isLocked = false ;
			scaleX = 0f ;
			scaleY = 0f ;
			isScaled = false ;
			isRotated = false ;
			isOpaque = false ;
			rotation = 0f ;
			opacity = 0f ;
			lastUpdateTime = 0f ;

			InitAnimations() ;
			Reset() ;
			ResetState() ;
			ResetDefaults() ;
			ResetState2() ;
		}


		/// <summary>
		/// Runs the hook clear, element rebuild, state clear and neutral face setup in that order;
		/// it does not itself touch the animation slots or handlers.
		/// </summary>
		public void Restart()
		{
			ClearHook() ;
			InitElements() ;
			ClearState() ;
			SetFaceNeutral() ;
		}


		public void Lock()
		{
			isFlipped = true ;
		}


		public void Unlock()
		{
			isFlipped = false ;
		}


		public void SetShowBack(bool pbShow)
		{
			IsReady = pbShow ;
		}


		/// <summary>
		/// A zero or negative argument leaves that component as it was, so a caller can change a
		/// single axis by passing 0 for the others.
		/// </summary>
		public void SetCardSize(float pX, float pY, float pZ, float pCardBriefX, float pCardBriefY, float pCardBriefZ)
		{
			if (pX > 0.0f)
				StackScale.X = pX ;
			if (pY > 0.0f)
				StackScale.Y = pY ;
			if (pZ > 0.0f)
				StackScale.Z = pZ ;

			if (pCardBriefX > 0.0f)
				StackScaleFactor.X = pCardBriefX ;
			if (pCardBriefY > 0.0f)
				StackScaleFactor.Y = pCardBriefY ;
			if (pCardBriefZ > 0.0f)
				StackScaleFactor.Z = pCardBriefZ ;

			// Calcs
			StackPadding.X = StackScale.X / 2.0f ;
			StackPadding.Y = StackScale.Y / 2.0f ;
			StackPadding.Z = StackScale.Z / 2.0f ;

			// Textures are redrawn every time, because the size may have changed.
			DrawAllTextures() ;
		}

		/// <summary>
		/// Each value is accepted only when it lies strictly between 0 and 1. Anything else,
		/// including exactly 1, stores 0 and clears the paired flag. The first argument goes to
		/// scaleY with isLocked, and the second goes to scaleX with isFading.
		/// </summary>
		public void SetScale(float pBriefReducedX, float pBriefReducedZ)
		{
			if (pBriefReducedX > 0f && pBriefReducedX < 1f)
			{
				scaleY = pBriefReducedX ;
				isLocked = true ;
			}
			else
			{
				scaleY = 0f ;
				isLocked = false ;
			}
			if (pBriefReducedZ > 0f && pBriefReducedZ < 1f)
			{
				scaleX = pBriefReducedZ ;
				isFading = true ;
			}
			else
			{
				scaleX = 0f ;
				isFading = false ;
			}
		}

		/// <summary>
		/// The angles are taken in degrees and multiplied by π/180, so 90 becomes about 1.5708. A
		/// zero or negative angle stores 0 and clears its flag, so negative angles cannot be set
		/// here. The X, Y and Z results land in rotation, opacity and lastUpdateTime respectively.
		/// </summary>
		public void SetRotation(float pBriefReducedAngleX, float pBriefReducedAngleY, float pBriefReducedAngleZ)
		{
			if (pBriefReducedAngleX > 0f)
			{
				rotation = pBriefReducedAngleX*0.017453292f ;
				isScaled = true ;
			}
			else
			{
				rotation = 0f ;
				isScaled = false ;
			}
			if (pBriefReducedAngleY > 0f)
			{
				opacity = pBriefReducedAngleY*0.017453292f ;
				isRotated = true ;
			}
			else
			{
				opacity = 0f ;
				isRotated = false ;
			}
			if (pBriefReducedAngleZ > 0f)
			{
				lastUpdateTime = pBriefReducedAngleZ*0.017453292f ;
				isOpaque = true ;
			}
			else
			{
				lastUpdateTime = 0f ;
				isOpaque = false ;
			}
		}

		public void SetCardHandler(CardAnimation pHandler)
		{
			dragState = pHandler ;
		}


		public void SetStateHandler(CardAction pHandler)
		{
			hoverState = pHandler ;
		}


		/// <summary>
		/// The value is stored only when enabling. Disabling leaves dealDelay at its last value.
		/// SetAlphaFade treats fadeTime the same way.
		/// </summary>
		public void SetTint(bool pbEnabled, float pLineAlpha)
		{
			isSelected = pbEnabled ;
			if (pbEnabled)
				dealDelay = pLineAlpha ;
		}

		public void SetAlphaFade(bool pbEnabled, float pRectAlpha)
		{
			isDealing = pbEnabled ;
			if (pbEnabled)
				fadeTime = pRectAlpha ;
		}


		/// <summary>
		/// Gives the position of the last card in a stack. For example, pStart 1.0 with 4 cards and
		/// StackScale.Z 0.02 gives 1.0 + 3 × 0.02 = 1.06. Zero or one card returns pStart
		/// unchanged.
		/// </summary>
		public float ComputeOffset(float pStart, int pNumCards)
		{
			if (pNumCards < 2)
				return pStart ;

			return pStart + (pNumCards-1)*StackScale.Z ;
		}


		public void SetViewport(in Viewport vp)
		{
			viewport = vp ;
		}

		
		/// <summary>
		/// Copies the area into a new Viewport, replacing any viewport set earlier.
		/// </summary>
		public void SetViewportArea(in IDimension area)
		{
			viewport = new Viewport(area.X, area.Y, area.W, area.H) ;
		}


		public void ClearViewport()
		{
			viewport = null ;
		}


		/// <summary>
		/// Without cameras it returns false, with posOut set to (0, 0, z). Otherwise posOut is
		/// seeded with z before ScreenSpaceToWorldSpace fills it by reference, and that call's
		/// result is returned. The viewport passed in is whatever SetViewport or SetViewportArea
		/// last stored, or null after ClearViewport.
		/// </summary>
		public bool TryProject(in Vector2 pos, float z, out Vector3 posOut)
		{
			if (GameProgram.Cameras == null)
			{
				posOut.X = 0 ;
				posOut.Y = 0 ;
				posOut.Z = z ;
				return false ;
			}
			
			posOut = new Vector3(0, 0, z) ;
			if (!GameProgram.Cameras.ScreenSpaceToWorldSpace(in viewport, in pos, z, ref posOut))
				return false ;
			else
				return true ;
		}


		public float GetCardWidth()
		{
			return StackScale.X ;
		}


		public float GetCardHeight()
		{
			return StackScale.Y ;
		}


		/// <summary>
		/// Returns false and logs if either card is null. Otherwise it forwards the two flags to
		/// CopyMinimalFields, always with false as the second argument.
		/// </summary>
		static public bool CopyCard(Card card, in Card source, bool pbChangeMeldInfo, bool pbKeepDifferentNumAttributes)
		{
			if (card == null || source == null)
			{
				Log2.LogNoteD(null) ;
				return false ;
			}

			card.CopyMinimalFields(in source, false, pbChangeMeldInfo, pbKeepDifferentNumAttributes) ;

			return true ;
		}
		

		/// <summary>
		/// Both cards are snapshotted first because card0 is overwritten before card1 is filled, so
		/// card1 copies from card0's snapshot. When pbUseOneOnly is false, each card then gets the
		/// face colours of its own pre-swap snapshot back through CopyCardFace.
		/// </summary>
		static public bool SwapCards(Card card0, Card card1, bool pbUseOneOnly)
		{
			if (card0 == null || card1 == null)
			{
				Log2.LogNoteD(null) ;
				return false ;
			}

			Card lTempCard = new Card(card0, false) ;
			Card lTempCard2 = new Card(card1, false) ;

			card0.CopyMinimalFields(in card1, false, true, true) ;
			
			card1.CopyMinimalFields(in lTempCard, false, true, true) ;

			if (!pbUseOneOnly)
			{
				CopyCardFace(card0, in lTempCard) ;
				CopyCardFace(card1, in lTempCard2) ;
			}

			return true ;
		}


		/// <summary>
		/// The Suit and Rank enums are narrowed to sbyte to fit the Tiny fields. The method always
		/// returns true.
		/// </summary>
		static public bool SetTinyCard(Card.Tiny tc, Suit newSuit, Rank newRank, sbyte deckNum)
		{
			tc.Suit = (sbyte) newSuit ;
			tc.Rank = (sbyte) newRank ;
			tc.DeckNum = deckNum ;

			return true ;
		}


		/// <summary>
		/// A null card yields Suit -1, Rank -1, DeckNum 0, the same values ClearTiny writes.
		/// </summary>
		static public Card.Tiny ToTiny(Card fromCard)
		{
			if (fromCard == null)
			{
				Log2.LogStep("Invalid parameters.") ;
				return new Card.Tiny { Suit = -1, Rank = -1, DeckNum = 0 } ;
			}

			return new Card.Tiny { Suit = (sbyte)fromCard.CurSuit, Rank = (sbyte)fromCard.CurRank, DeckNum = fromCard.DeckNum } ;
		}


		/// <summary>
		/// Copies the six colour fields, then calls CreateCardData so the target's generated data
		/// follows the new colours.
		/// </summary>
		static public bool CopyCardFace(Card toCard, in Card fromCard)
		{
			if (toCard == null || fromCard == null)
			{
				Log2.LogNoteD(null) ;
				return false ;
			}

			toCard.dwhiteColor = fromCard.dwhiteColor ;
			toCard.dclubColor = fromCard.dclubColor ;
			toCard.dspadeColor = fromCard.dspadeColor ;
			toCard.ddiamondColor = fromCard.ddiamondColor ;
			toCard.dtextColor = fromCard.dtextColor ;
			toCard.dbackColor = fromCard.dbackColor ;

			toCard.CreateCardData() ;

			return true ;
		}
		
		
		// Ignores DeckNum comparison
		static public bool IsSameCard(Card card, Card card2)
		{
			if (card.CurRank != card2.CurRank)
				return false ;
			if (card.CurSuit != card2.CurSuit)
				return false ;

			return true ;
		}


		static public void ClearTiny(Card.Tiny tc)
		{
			tc.Suit = -1 ;
			tc.Rank = -1 ;
			tc.DeckNum = 0 ;
		}


		/// <summary>
		/// isInitialised becomes true even if pHandler is null, so HasUpdateHandler reports that
		/// this setter was called, not that a handler exists. NotifyUpdate checks the handler
		/// itself.
		/// </summary>
		public void SetUpdateHandler(IdAction pHandler)
		{
			scoreKeeper = pHandler ;
			isInitialised = true ;
		}


		public bool HasUpdateHandler()
		{
			return isInitialised ;
		}


		public void NotifyUpdate(uint playerNum)
		{
			if (scoreKeeper == null)
			{
				Log2.LogNoteF(null) ;
				return ;
			}

			scoreKeeper(playerNum) ;
		}


		/// <summary>
		/// Returns false, with packDetails and backImageFiles null, when the pack-name token is
		/// missing or empty. Missing tokens for the second details line or the deck names do not
		/// fail; a missing deck-name token falls back to the raw deck name.
		/// </summary>
		public bool GetPackInfo(out string packName, out string packDetails, out List<string> backImageFiles)
		{
			packDetails = null ;
			backImageFiles = null ;

			packName = Localization.GetTokenEntry("DLC_CardDecksPackName")?.Text ;

			if (StringUtil.IsNullOrEmpty(packName))
			{
				Log2.LogStep("Languages not setup.") ;
				return false ;
			}

			// lNumDecks only fills the count in the first details line; it is not derived from
			// DeckNames or from the image list.
			int lNumDecks = 10 ;
			packDetails = Localization.FormatText("DLC_CardDecksPackDetails1", lNumDecks.ToString()) ;
			packDetails = packDetails + "\n\n" + Localization.GetTokenEntry("DLC_CardDecksPackDetails2_Desktop")?.Text + "\n" ;
			string[] lDeckNames = DeckNames ;
			for (int i = 0 ; i < lDeckNames.Length ; i++)
			{
				string deckName = lDeckNames[i] ;
				string lName = Localization.GetTokenEntry("Decks_Deck" + deckName.Replace(" ", ""))?.Text ;
				packDetails = packDetails + (StringUtil.HasText(lName) ? lName : deckName) ;

				// Separators are placed so that 10 names read "A, B, C, D, E,\nF, G, H, I & J.": a
				// line break after index 4 (10/2−1), " & " before the last name, ", " elsewhere,
				// and a full stop at the end.
				if (i == lDeckNames.Length/2-1)
					packDetails = packDetails + ",\n" ;
				else if (i == lDeckNames.Length-2)
					packDetails = packDetails + " & " ;
				else if (i < lDeckNames.Length-1)
					packDetails = packDetails + ", " ;
				else			
					packDetails = packDetails + "." ;
			}

			// Ten back-image paths are built as DlcFolder/<folder>.jpg in this fixed order,
			// independent of DeckNames.
			backImageFiles = new List<string>() ;
			string lPath = DlcFolder + "/" ;
			string lExt = ".jpg" ;
			backImageFiles.Add(lPath + BelgianDeckFolder + lExt) ;
			backImageFiles.Add(lPath + CatsDeckFolder + lExt) ;
			backImageFiles.Add(lPath + CelticDeckFolder + lExt) ;
			backImageFiles.Add(lPath + CircusDeckFolder + lExt) ;
			backImageFiles.Add(lPath + DondorfDeckFolder + lExt) ;
			backImageFiles.Add(lPath + FrenchSeaDeckFolder + lExt) ;
			backImageFiles.Add(lPath + FrenchWineDeckFolder + lExt) ;
			backImageFiles.Add(lPath + GermanDeckFolder + lExt) ;
			backImageFiles.Add(lPath + LithuanianDeckFolder + lExt) ;
			backImageFiles.Add(lPath + UkrainianDeckFolder + lExt) ;

			return true ;
		}


		/// <summary>
		/// Each of the four slots gets an empty CardPile(0), which the start methods treat as free
		/// because it is not locked. The duration defaults to 1 and is wrapped in a fresh
		/// FloatHolder, and the per-slot handlers and shared callbacks are cleared.
		/// </summary>
		public void InitAnimations()
		{
			for (int i = 0 ; i < 4 ; i++)
				Animations[i] = new CardPile(0) ;

			elapsedTime = 1f ;
			floatHolder = new FloatHolder(elapsedTime) ;

			for (int i = 0 ; i < 4 ; i++)
				AnimationHandlers[i] = null ;

			dragInfo = null ;
			hoverInfo = null ;
			cardIndex = 0 ;
			weight = 3f ;
			isSorted = false ;
			depth = 3f ;
			pileSlot = null ;
			suitCounter = null ;
		}


		public void SetSpacing(float pSecs)
		{
			depth = pSecs ;
		}


		public void SetAnimationStartHandler(DragState pFunc)
		{
			dragInfo = pFunc ;
		}


		public void SetCardMovedHandler(CardEventAction pFunc)
		{
			hoverInfo = pFunc ;
		}


		/// <summary>
		/// pAnimNum is one-based: 0 or a negative value means none and returns without calling
		/// anything. This matches the +1 encoding SetAnimationOffsets writes into Id, so an Id of 3
		/// reaches both handlers as 2.
		/// </summary>
		public void RaiseCardEvent(int pAnimNum, AnimationKind pKind, CardData pDetail, bool pbVal)
		{
			if (pAnimNum <= 0)
				return ;

			dragInfo?.Invoke(pAnimNum-1) ;
			hoverInfo?.Invoke(pAnimNum-1, pKind, pDetail, pbVal) ;
		}


		/// <summary>
		/// Replaces any holder supplied through SetDurationHolder with a new one carrying pSecs.
		/// </summary>
		public void SetDuration(float pSecs)
		{
			elapsedTime = pSecs ;
			floatHolder = new FloatHolder(elapsedTime) ;
		}


		/// <summary>
		/// Passing null does not clear the holder; it falls back to a fresh holder carrying the
		/// current elapsedTime.
		/// </summary>
		public void SetDurationHolder(FloatHolder pHolder)
		{
			if (pHolder != null)
				floatHolder = pHolder ;
			else
				floatHolder = new FloatHolder(elapsedTime) ;
		}


		public float GetAnimationSpeed()
		{
			return weight ;
		}


		public void SetAnimationSpeed(float pSpeed)
		{
			weight = pSpeed ;
		}


		/// <summary>
		/// Selects the slot (0–3) that every start, prepare and current-slot method acts on. An
		/// out-of-range number is logged and the previous slot stays selected.
		/// </summary>
		public void SetAnimationIndex(int pAnimNum)
		{
			if (pAnimNum < 0 || pAnimNum >= 4)
			{
				Log2.LogStep("Bad animation number: " + pAnimNum.ToString()) ;
				return ;
			}

			cardIndex = pAnimNum ;
		}


		public void SetAnimationHandler(int pAnimNum, CardIndexAction pFunc)
		{
			if (pAnimNum < 0 || pAnimNum >= 4)
			{
				Log2.LogStep("Bad animation number " + pAnimNum.ToString()) ;
				return ;
			}

			AnimationHandlers[pAnimNum] = pFunc ;
		}


		/// <summary>
		/// Acts on the slot last chosen by SetAnimationIndex.
		/// </summary>
		public void SetCurrentHandler(CardIndexAction pFunc)
		{
			SetAnimationHandler(cardIndex, pFunc) ;
		}


		public void SetKeepFaceUp(bool pbCheck)
		{
			Log2.LogStep("Check horz card textures correct") ;
			
			isSorted = pbCheck ;
		}
		
		
		/// <summary>
		/// Works only while the current slot is running (IsLocked). Otherwise it logs and changes
		/// nothing. StartAnimation overwrites IsStacked from isSorted, so this only affects an
		/// animation already started.
		/// </summary>
		public void SetAnimationFaceUp(bool pbVal)
		{
			Log2.LogStep("Check horz card textures correct") ;
			
			if (!Animations[cardIndex].IsLocked)
			{
				Log2.LogStep("Animation not On") ;
				return ;
			}

			Animations[cardIndex].IsStacked = pbVal ;
		}
		

		/// <summary>
		/// Moves one card from the end of pFromGroup, as StartMoveCards with one card, moved alone,
		/// and no sort mode.
		/// </summary>
		public bool MoveCards(CardGroup pFromGroup, CardGroup pToGroup, bool? pbResetRotation, float pSpeed, CountAction pCardMoveCallBack, bool pbCancelledOK)
		{
			return MoveCardsAtPos(pFromGroup, pToGroup, -1, pbResetRotation, pSpeed, pCardMoveCallBack, pbCancelledOK) ;
		}
		
		
		public bool MoveCardsAtPos(CardGroup pFromGroup, CardGroup pToGroup, int pFromIndex, bool? pbResetRotation, float pSpeed, CountAction pCardMoveCallBack, bool pbCancelledOK)
		{
			return StartMoveCards(1, 1, false, 0, pFromGroup, pToGroup, pFromIndex, pbResetRotation, pSpeed, pCardMoveCallBack, pbCancelledOK) ;
		}
		
		
		public bool MoveCardRange(int pNumCards, int pMoveTogether, sbyte pSortMoveType, CardGroup pFromGroup, CardGroup pToGroup, bool? pbResetRotation, float pSpeed, CountAction pCardMoveCallBack, bool pbCancelledOK)
		{
			return StartMoveCards(pNumCards, pMoveTogether, false, pSortMoveType, pFromGroup, pToGroup, -1, pbResetRotation, pSpeed, pCardMoveCallBack, pbCancelledOK) ;
		}
		
		
		/// <summary>
		/// The checks run in order: slot busy, card count or speed not positive, too few source
		/// cards, null target, target over capacity. Any failure logs and returns false, leaving
		/// the slot untouched.
		/// </summary>
		public bool StartMoveCards(int pNumCards, int pMoveTogether, bool pbDoubleInsert, sbyte pSortMoveType, CardGroup pFromGroup, CardGroup pToGroup, int pFromIndex, bool? pbResetRotation, float pSpeed, CountAction pCardMoveCallBack, bool pbCancelledOK)
		{
			if (Animations[cardIndex].IsLocked)
			{
				Log2.LogStep("Animation already On") ;
				return false ;
			}

			if (pNumCards <= 0 || pSpeed <= 0)
			{
				Log2.LogStep("Invalid num cards or Speed") ;
				return false ;
			}

			if (pFromGroup == null || pFromGroup.GetNumCards() < pNumCards)
			{
				Log2.LogStep("Invalid from cards") ;
				return false ;
			}

			if (pToGroup == null)
			{
				Log2.LogStep("Invalid \"to\" cards (1)") ;
				return false ;
			}

			// Capacity is checked only between different groups. A move within one group does not
			// change its card count.
			if (pFromGroup != pToGroup && pToGroup.GetNumCards()+pNumCards > pToGroup.GetMaxNumCards())
			{
				Log2.LogStep("Invalid \"to\" cards (2)") ;
				return false ;
			}

			// Moving a bunch from a fixed index is only logged here; the later subset check still
			// rejects pMoveTogether values other than 1 or pNumCards.
			if (pFromIndex >= 0 && pMoveTogether != 1 && !pbDoubleInsert)
			{
				Log2.LogStep("Can only move a bunch of cards together from the end of a group") ;
			}

			if (pbDoubleInsert)
			{
				Log2.LogNoteV(null) ;
			}
			
			// The slot's previous pile is discarded at this point, so a later validation failure
			// leaves an unlocked, partly filled pile in the slot.
			Animations[cardIndex] = new CardPile(pNumCards) ;
			Animations[cardIndex].Rows = pMoveTogether ;
			// A grouped move must take every card at once; for example, 3 together out of 3 is
			// allowed, but 2 out of 3 is rejected. IsHidden routes such moves to AnimateDeal in
			// UpdateAnimation.
			if (!pbDoubleInsert && pMoveTogether > 1)
			{
				if (pMoveTogether != pNumCards)
				{
					Log2.LogStep("Moving subset of cards not supported") ;
					return false ;
				}
				Animations[cardIndex].IsHidden = true ;
				Animations[cardIndex].Mode = pSortMoveType ;
			}
			else if (pbDoubleInsert && pFromGroup != pToGroup)
			{
				// IsSelectable makes StartAnimation call InitializeAnimation, and makes
				// UpdateAnimation use AnimateSingleCard. Completion then waits for IsDraggable,
				// which starts false here.
				Animations[cardIndex].IsSelectable = true ;
				Animations[cardIndex].IsDraggable = false ;
			}

			for (int i = 0 ; i < pNumCards ; i++)
			{
				CardData lDetail = Animations[cardIndex].Cards[i] ;
				
				int lFromIndex, lToIndex ;
				// With pFromIndex −1 the cards are taken from the top down. From a 5-card group
				// moving 3 cards, lFromIndex is 4, 3, 2; with a fixed index of 1 it is 1, 2, 3.
				if (pFromGroup != pToGroup)
				{
					if (pFromIndex < 0)
						lFromIndex = pFromGroup.GetNumCards()-1-i ;
					else
						lFromIndex = pFromIndex+i ;

					// reverse order when souring from the top index of the group
					if (pbDoubleInsert && pSortMoveType == 1)
					{
						// Reversed source order: from a 5-card top with 3 cards, lFromIndex
						// becomes 2, 3, 4 instead of 4, 3, 2.
						if (pFromIndex < 0)
							lFromIndex = pFromGroup.GetNumCards()-1-(pNumCards-1-i) ;
						else
							lFromIndex = pFromIndex+(pNumCards-1-i) ;
					}

					// Targets start at the current end of the target group. With 2 cards already
					// there and 3 moving, lToIndex is 2, 3, 4, or 4, 3, 2 for sort type 2.
					if (pSortMoveType == 2)
						lToIndex = pToGroup.GetNumCards()+(pNumCards-1-i) ;
					else
						lToIndex = pToGroup.GetNumCards()+i ;
				}
				else // its the same so reversing the card order by retaining the card position
				{
					// Within one group the target is counted from the top, so with pFromIndex −1
					// each card's source and target index are equal.
					if (pFromIndex < 0)
						lFromIndex = pFromGroup.GetNumCards()-1-i ;
					else
						lFromIndex = pFromIndex+i ;
					lToIndex = pFromGroup.GetNumCards()-1-i ;
				}

				// The target index is checked against the maximum capacity rather than the current
				// count, because the target positions lie beyond the existing cards.
				if (lFromIndex < 0 || lFromIndex >= pFromGroup.GetNumCards() || lToIndex < 0 || lToIndex >= pToGroup.GetMaxNumCards())
				{
					Log2.LogNoteH(null) ;
					return false ;
				}

				Card lFromCard = pFromGroup.GetCard(lFromIndex) ;
				Card lToCard = pToGroup.GetCard(lToIndex, true) ;
				
				// Card records the source state and NextCard the target slot state. PrevCard is a
				// second copy of the source that StartAnimation marks as animating.
				lDetail.Card = new Card(lFromCard, false) ;
				lDetail.NextCard = new Card(lToCard, false) ;

				// When pbCancelledOK is set, the target copy's back-animation progress is reset,
				// but only if a target card was found.
				if (pbCancelledOK && lToCard != null)
					lDetail.NextCard.ResetBackAnimPercent() ;

				lDetail.Index = (short) lFromIndex ;
				lDetail.Layer = (short) lToIndex ;

				// A given pbResetRotation forces the final Angle. A null value keeps the source
				// card's Angle.
				if (pbResetRotation != null)
					lDetail.NextCard.Angle = pbResetRotation.Value ;
				else
					lDetail.NextCard.Angle = lFromCard.Angle ;

				lDetail.Group = pFromGroup ;
				lDetail.TargetGroup = pToGroup ;
				lDetail.Speed = pSpeed ;

				lDetail.PrevCard = new Card(lFromCard, false) ;
				lDetail.Facing = 0 ;
			}
			
			Animations[cardIndex].Direction = AnimationKind.Move ;
			// IsDealt always copies the source group's RotateReverse setting.
			Animations[cardIndex].IsDealt = pFromGroup.GroupData.RotateReverse ;

			return StartAnimation(pSpeed, pCardMoveCallBack) ;
		}


		/// <summary>
		/// Inserts one card into another group at a chosen position, animating both the moving card
		/// and every existing target card that shifts. The groups must differ and the target needs
		/// room for one more card.
		/// </summary>
		public bool MoveCardBetweenGroups(CardGroup pFromGroup, int pFromIndex, CardGroup pToGroup, int pToIndex, bool? pbResetRotation, float pSpeed, CountAction pCardMoveCallBack)
		{
			if (Animations[cardIndex].IsLocked)
			{
				Log2.LogStep("Animation already On") ;
				return false ;
			}

			if (pSpeed <= 0)
			{
				Log2.LogStep("Invalid Speed") ;
				return false ;
			}

			if (pFromGroup == null || pFromGroup.GetNumCards() < 1)
			{
				Log2.LogStep("Invalid from cards") ;
				return false ;
			}

			if (pToGroup == null)
			{
				Log2.LogStep("Invalid \"to\" cards (1)") ;
				return false ;
			}

			if (pFromGroup == pToGroup)
			{
				Log2.LogStep("Groups must be different") ;
				return false ;
			}

			if (pFromGroup != pToGroup && pToGroup.GetNumCards()+1 > pToGroup.GetMaxNumCards())
			{
				Log2.LogStep("Invalid \"to\" cards (2)") ;
				return false ;
			}

			// −1 selects the top card of the source group.
			if (pFromIndex < 0)
				pFromIndex = pFromGroup.GetNumCards()-1 ;

			if (pFromIndex < 0 || pFromIndex >= pFromGroup.GetNumCards())
			{
				Log2.LogStep("Invalid from card num " + pFromIndex.ToString()) ;
				return false ;
			}

			// −1 appends after the last target card. The position may equal the count, but must
			// stay below the maximum.
			if (pToIndex < 0)
				pToIndex = pToGroup.GetNumCards() ;

			if (pToIndex < 0 || pToIndex > pToGroup.GetNumCards() || pToIndex >= pToGroup.GetMaxNumCards())
			{
				Log2.LogStep("Invalid to card pos " + pToIndex.ToString()) ;
				return false ;
			}

			// Entry 0 is the moving card, and entries 1..n hold the n cards already in the target.
			// Rows covers all of them and IsHidden marks the pile as moving together.
			Animations[cardIndex] = new CardPile(pToGroup.GetNumCards()+1) ;
			CardPile lAnim = Animations[cardIndex] ;
			lAnim.Rows = lAnim.GetCount() ;
			lAnim.IsHidden = true ;
			lAnim.Mode = 0 ;

			// The existing target cards are snapshotted before the insert, so Card and PrevCard
			// hold their old layout.
			for (short i = 0 ; i < pToGroup.GetNumCards() ; i++)
			{
				CardData lDetail = lAnim.Cards[i+1] ;
				Card lCard = pToGroup.CardAt(i) ;

				lDetail.Index = i ;
				lDetail.Card = new Card(lCard, false) ;
				lDetail.PrevCard = new Card(lCard, false) ;
				lDetail.Group = pToGroup ;
			}

			// The source card is added and the group laid out again, so the loop below reads each
			// card's new position.
			pToGroup.AddCard(pFromGroup.GetCard(pFromIndex), false, false, true) ;
			pToGroup.PositionCards(pToGroup.GetNumCards(), false, 0f, 0f, 0f, 0f, false) ;

			// Cards below the insert point keep their layer, and the rest move up by one. For
			// example, with 3 target cards and pToIndex 1, old card 0 stays at 0, and old cards 1
			// and 2 go to 2 and 3.
			for (short i = 0 ; i < pToGroup.GetNumCards()-1 ; i++)
			{
				CardData lDetail = lAnim.Cards[i+1] ;
				Card lCard = null ;
				if (i < pToIndex)
				{
					lCard = pToGroup.CardAt(i) ;
					lDetail.Layer = i ;
				}
				else
				{
					lCard = pToGroup.GetCard(i+1) ;
					lDetail.Layer = (short)(i+1) ;
				}

				if (lCard != null)
				{
					lDetail.NextCard = new Card(lCard, false) ;
					if (pbResetRotation != null)
						lDetail.NextCard.Angle = pbResetRotation.Value ;
					else
						lDetail.NextCard.Angle = pToGroup.CardAt(lDetail.Layer).Angle ;
				}

				lDetail.TargetGroup = pToGroup ;
			}

			// The moving card's end state is whatever now sits at pToIndex in the laid-out target
			// group.
			CardData lMovedDetail = lAnim.Cards[0] ;
			Card lFromCard = pFromGroup.GetCard(pFromIndex) ;
			Card lToCard = pToGroup.GetCard(pToIndex) ;

			lMovedDetail.Card = new Card(lFromCard, false) ;
			lMovedDetail.NextCard = new Card(lToCard, false) ;
			lMovedDetail.PrevCard = new Card(lFromCard, false) ;
			lMovedDetail.Index = (short) pFromIndex ;
			lMovedDetail.Layer = (short) pToIndex ;

			if (pbResetRotation != null)
				lMovedDetail.NextCard.Angle = pbResetRotation.Value ;
			else
				lMovedDetail.NextCard.Angle = lFromCard.Angle ;

			lMovedDetail.Group = pFromGroup ;
			lMovedDetail.TargetGroup = pToGroup ;

			// The group is refreshed and laid out once more after the snapshots, leaving it in its
			// final arrangement while the pile animates the change.
			pToGroup.Refresh() ;
			pToGroup.PositionCards(pToGroup.GetNumCards(), false, 0f, 0f, 0f, 0f, false) ;

			// Speed and Facing are applied to every entry, including entry 0, which the earlier
			// loops did not give a speed.
			for (int i = 0 ; i < lAnim.GetCount() ; i++)
			{
				lMovedDetail = lAnim.Cards[i] ;
				lMovedDetail.Speed = pSpeed ;
				lMovedDetail.Facing = 0 ;
			}

			lAnim.Direction = AnimationKind.Gather ;
			lAnim.IsDealt = pFromGroup.GroupData.RotateReverse ;

			return StartAnimation(pSpeed, pCardMoveCallBack) ;
		}


		public void SetPileHandler(CardPileAction pFunc)
		{
			pileSlot = pFunc ;
		}


		/// <summary>
		/// Shared final step of every start method. It works on the current slot, fills in the
		/// geometry each entry needs, and locks the slot. It always returns true.
		/// </summary>
		public bool StartAnimation(float pSpeed, CountAction pCardMoveCallBack)
		{
			CardPile lAnim = Animations[cardIndex] ;

			// pileSlot is a one-shot hook: it sees the pile before the geometry is filled, then it
			// is cleared.
			if (pileSlot != null)
			{
				pileSlot(cardIndex, lAnim) ;
				pileSlot = null ;
			}

			if (pCardMoveCallBack != null)
				lAnim.OnCountChanged = pCardMoveCallBack ;

			// A speed of 0 or less keeps the Radius already in the pile; StartPrepared relies on
			// this by passing −1.
			if (pSpeed > 0f)
				lAnim.Radius = pSpeed ;

			// Columns is reused. AddCardToAnimation counts added cards in it, and from here it
			// restarts at 0. UpdateAnimation treats Columns reaching GetCount as completion for
			// non-selectable Move animations.
			lAnim.Columns = 0 ;
			lAnim.OffsetY = 0f ;
			lAnim.IsStacked = isSorted ;

			if (lAnim.IsSelectable)
				InitializeAnimation(cardIndex) ;

			// Each started pile gets its own new, unnamed CardGroup owned by this Cards object.
			lAnim.Group = new CardGroup(this, (string) null) ;

			for (int i = 0 ; i < lAnim.GetCount() ; i++)
			{
				CardData lDetail = lAnim.Cards[i] ;

				// With both groups set, the motion runs from the source group's position and angle
				// to the target's. With only a source group, start and end are equal. Entries
				// without a group, as in BeginAnimation, start at the origin with zero angles.
				if (lDetail.Group != null && lDetail.TargetGroup != null)
				{
					lDetail.Position = lDetail.Group.GroupData.Pos ;
					lDetail.Rotation = lDetail.TargetGroup.GroupData.Pos ;
					lDetail.Width = lDetail.Group.GroupData.Angle ;
					lDetail.Height = lDetail.TargetGroup.GroupData.Angle ;
				}
				else if (lDetail.Group != null)
				{
					lDetail.Position = lDetail.Group.GroupData.Pos ;
					lDetail.Rotation = lDetail.Group.GroupData.Pos ;
					lDetail.Width = lDetail.Group.GroupData.Angle ;
					lDetail.Height = lDetail.Group.GroupData.Angle ;
				}
				else
				{
					lDetail.Position = Vector3.Zero ;
					lDetail.Rotation = Vector3.Zero ;
					lDetail.Width = 0f ;
					lDetail.Height = 0f ;
				}

				// Scale holds the position change from start to end, for example (2, 0, 0) when
				// the target group sits 2 units right of the source.
				lDetail.Scale.X = lDetail.Rotation.X - lDetail.Position.X ;
				lDetail.Scale.Y = lDetail.Rotation.Y - lDetail.Position.Y ;
				lDetail.Scale.Z = lDetail.Rotation.Z - lDetail.Position.Z ;

				// The end angle is shifted by a full turn so that the rotation takes the shorter
				// way. For example, start 0.2 and end 6.0 give 5.8, which is more than π, so the
				// end becomes about −0.283 and the change about −0.483.
				lDetail.Depth = lDetail.Height - lDetail.Width ;
				if (lDetail.Depth > 3.1415927f)
				{
					lDetail.Height -= 6.2831855f ;
					lDetail.Depth = lDetail.Height - lDetail.Width ;
				}
				if (lDetail.Depth < -3.1415927f)
				{
					lDetail.Height += 6.2831855f ;
					lDetail.Depth = lDetail.Height - lDetail.Width ;
				}

				lDetail.Facing = 0 ;
				lDetail.Angle = 0f ;
				// Every entry must have a non-null PrevCard by now, which is why SwapCardsAnimated
				// and BeginAnimation create one for each entry.
				lDetail.PrevCard.IsAnimating = true ;
			}

			lAnim.IsLocked = true ;

			// The state callback receives (slot, true, false) on start, while StopAnimation and
			// ClearAnimation send (slot, false, true).
			suitCounter?.Invoke(cardIndex, true, false) ;

			return true ;
		}


		public void SetAnimationStateHandler(CardFlagAction pFunc)
		{
			suitCounter = pFunc ;
		}


		/// <summary>
		/// First step of a three-call sequence: PrepareAnimation sizes the pile, AddCardToAnimation
		/// is called exactly pNumCards times, then StartPrepared starts it. The pile is typed Move
		/// but left unlocked so the adds are accepted.
		/// </summary>
		public bool PrepareAnimation(int pNumCards, int pMoveTogether, float pSpeed, CountAction pCardMoveCallBack)
		{
			if (Animations[cardIndex].IsLocked)
			{
				Log2.LogStep("Animation already On") ;
				return false ;
			}

			if (pNumCards <= 0)
			{
				Log2.LogStep("Invalid num cards: " + pNumCards.ToString()) ;
				return false ;
			}

			if (pSpeed <= 0)
			{
				Log2.LogStep("Invalid Speed: " + pSpeed.ToString()) ;
				return false ;
			}

			Animations[cardIndex] = new CardPile(pNumCards) ;
			Animations[cardIndex].Rows = pMoveTogether ;
			if (pMoveTogether > 1)
			{
				if (pMoveTogether != pNumCards)
				{
					Log2.LogStep("Moving subset of cards not supported") ;
					return false ;
				}
				Animations[cardIndex].IsHidden = true ;
			}

			Animations[cardIndex].Direction = AnimationKind.Move ;
			Animations[cardIndex].Radius = pSpeed ;
			Animations[cardIndex].OnCountChanged = pCardMoveCallBack ;

			return true ;
		}
		
		
		/// <summary>
		/// Fills the next free entry, indexed by Columns, and advances Columns. A pile that is
		/// locked or not of Move kind is refused, so PrepareAnimation must come first.
		/// </summary>
		public bool AddCardToAnimation(CardGroup pFromGroup, int pFromIndex, CardGroup pToGroup, int pToIndex, bool? pbResetRotation, bool pbUnfilter)
		{
			if (Animations[cardIndex].IsLocked || Animations[cardIndex].Direction != AnimationKind.Move)
			{
				Log2.LogStep("Not prepared") ;
				return false ;
			}

			if (pFromGroup == null || pFromIndex < 0 || pFromIndex >= pFromGroup.GetNumCards())
			{
				Log2.LogStep("Invalid from card") ;
				return false ;
			}

			// A target index of −1 is allowed and gives a blank NextCard instead of a copy of an
			// existing card.
			if (pToGroup == null || pToIndex < -1 || pToIndex >= pToGroup.GetMaxNumCards())
			{
				Log2.LogStep("Invalid \"to\" card") ;
				return false ;
			}
			
			// Once Columns reaches the size given to PrepareAnimation, further cards are rejected.
			if (Animations[cardIndex].Columns < 0 || Animations[cardIndex].Columns >= Animations[cardIndex].GetCount())
			{
				Log2.LogStep("Too many cards being added (" + Animations[cardIndex].Columns.ToString() + ")") ;
				return false ;
			}

			if (pFromGroup == pToGroup)
			{
				Log2.LogStep("Same groups not supported.") ;
				return false ;
			}
			
			CardData lDetail = Animations[cardIndex].Cards[Animations[cardIndex].Columns] ;

			Card lFromCard = pFromGroup.GetCard(pFromIndex) ;
			Card lToCard = null ;
			if (pToIndex >= 0)
				lToCard = pToGroup.GetCard(pToIndex, true) ;

			lDetail.Card = new Card(lFromCard, false) ;
			if (lToCard != null)
				lDetail.NextCard = new Card(lToCard, false) ;
			else
				lDetail.NextCard = new Card() ;
			if (pbUnfilter)
				lDetail.NextCard.ResetBackAnimPercent() ;

			lDetail.Index = (short) pFromIndex ;
			lDetail.Layer = (short) pToIndex ;

			if (pbResetRotation != null)
				lDetail.NextCard.Angle = pbResetRotation.Value ;
			else
				lDetail.NextCard.Angle = lFromCard.Angle ;

			lDetail.Group = pFromGroup ;
			lDetail.TargetGroup = pToGroup ;
			lDetail.Speed = Animations[cardIndex].Radius ;

			lDetail.PrevCard = new Card(lFromCard, false) ;
			lDetail.Facing = 0 ;

			Animations[cardIndex].Columns++ ;
			return true ;
		}


		/// <summary>
		/// Fails unless every prepared entry was added. IsDealt is always cleared for prepared
		/// moves, whatever the groups' settings.
		/// </summary>
		public bool StartPrepared(bool pbInitBackAnimProgress)
		{
			if (Animations[cardIndex].IsLocked || Animations[cardIndex].Direction != AnimationKind.Move)
			{
				Log2.LogStep("Not prepared") ;
				return false ;
			}

			if (Animations[cardIndex].Columns != Animations[cardIndex].GetCount())
			{
				Log2.LogStep("Incorrect number of cards added") ;
				return false ;
			}

			if (pbInitBackAnimProgress)
			{
				Animations[cardIndex].IsSelectable = true ;
				Animations[cardIndex].IsDraggable = false ;
				InitializeAnimation(cardIndex) ;
			}
			else
			{
				Animations[cardIndex].IsSelectable = false ;
			}

			Animations[cardIndex].IsDealt = false ;

			// Passing −1 keeps the speed stored by PrepareAnimation, and a null callback keeps the
			// one it set.
			return StartAnimation(-1f, null) ;
		}
		

		/// <summary>
		/// Re-lays out a horizontally aligned group and animates each card from its old place to
		/// its new one. The spin parameters are passed to PositionCards only when pbInactiveSpin is
		/// set.
		/// </summary>
		public bool FanCards(CardGroup pGroup, float pSpeed, sbyte pFlip, CountAction pCardMoveCallBack, bool pbCancelledOK, bool pbInactiveSpin = false, float pFloatSpinUp = 0f, float pFloatSpinBetween = 0f, float pFloatSpinDown = 0f, float pMaxSpinSecs = 0f)
		{
			if (Animations[cardIndex].IsLocked)
			{
				Log2.LogStep("Animation already On") ;
				return false ;
			}

			if (pSpeed <= 0)
			{
				Log2.LogStep("Invalid Speed") ;
				return false ;
			}

			if (pGroup == null)
				return false ;

			if (pGroup.GroupData.Align != CardGroup.AlignType.HorzFromCenter && pGroup.GroupData.Align != CardGroup.AlignType.HorzFanBottom
			    && pGroup.GroupData.Align != CardGroup.AlignType.HorzFanTop && pGroup.GroupData.Align != CardGroup.AlignType.HorzSpreadFan2)
			{
				Log2.LogStep("Not supported for that alignment") ;
				return false ;
			}
			
			// For an empty group the completion callback runs at once with the current slot
			// number, and true is returned without starting an animation.
			if (pGroup.GetNumCards() < 1)
			{
				if (pCardMoveCallBack != null)
					pCardMoveCallBack(cardIndex) ;

				return true ;
			}

			Animations[cardIndex] = new CardPile(pGroup.GetNumCards()) ;
			// Set number of cards in group to animate
			Animations[cardIndex].Rows = pGroup.GetNumCards() ;
			Animations[cardIndex].Radius = pSpeed ;
			// The spin values are stored on the pile's IsEmpty, Width, Height, MinX and MaxX for
			// use while the animation runs.
			Animations[cardIndex].IsEmpty = pbInactiveSpin ;
			Animations[cardIndex].Width = pFloatSpinUp ;
			Animations[cardIndex].Height = pFloatSpinBetween ;
			Animations[cardIndex].MinX = pFloatSpinDown ;
			Animations[cardIndex].MaxX = pMaxSpinSecs ;

			CardPile animInfo = Animations[cardIndex] ;

			for (int i = 0 ; i < pGroup.GetNumCards() ; i++)
			{
				CardData lDetail = animInfo.Cards[i] ;
				
				Card lToCard = pGroup.GetCard(i) ;

				lDetail.Card = new Card(lToCard, false) ;

				lDetail.Group = pGroup ;
				lDetail.TargetGroup = pGroup ;
				lDetail.Index = -1 ;
				lDetail.Layer = -1 ;
				lDetail.Speed = pSpeed ;
			}

			// Laying out the group here changes the real cards, so the NextCard copies taken next
			// hold the target arrangement.
			if (pbInactiveSpin)
				pGroup.PositionCards(pGroup.GetNumCards(), true, pFloatSpinUp, pFloatSpinBetween, pFloatSpinDown, pMaxSpinSecs, false) ;
			else
				pGroup.PositionCards(pGroup.GetNumCards(), false, 0f, 0f, 0f, 0f, false) ;
			
			for (int i = 0 ; i < pGroup.GetNumCards() ; i++)
			{
				CardData lDetail = animInfo.Cards[i] ;
				
				Card lToCard = pGroup.GetCard(i) ;

				lDetail.NextCard = new Card(lToCard, false) ;
				// pFlip 1 toggles the target's flip, 2 clears it, 3 sets it, and 0 or any other
				// value leaves it.
				if (pFlip > 0)
				{
					switch (pFlip)
					{
						case 1:
							lDetail.NextCard.FlipXY(!lDetail.NextCard.FlipXY()) ;		// Toggle
							break ;
						case 2:
							lDetail.NextCard.FlipXY(false) ;
							break ;
						case 3:
							lDetail.NextCard.FlipXY(true) ;
							break ;
					}
				}

				lDetail.PrevCard = new Card(lToCard, false) ;
				lDetail.Facing = 0 ;
				if (pbCancelledOK)
					lDetail.NextCard.ResetBackAnimPercent() ;
			}

			// The real cards are put back to their pre-layout snapshot, so the group shows the
			// start positions while each NextCard holds the end.
			for (int i = 0 ; i < pGroup.GetNumCards() ; i++)
			{
				CardData lDetail = animInfo.Cards[i] ;
				
				pGroup.GetCard(i).CopyMinimalFields(in lDetail.Card, false, true, true) ;
			}

			animInfo.Direction = AnimationKind.Arced ;
			animInfo.IsDealt = pGroup.GroupData.RotateReverse ;

			return StartAnimation(pSpeed, pCardMoveCallBack) ;
		}



		/// <summary>
		/// Animates two cards in one group trading places. Each entry's Layer and NextCard come
		/// from the other card. Equal indices are not rejected.
		/// </summary>
		public bool SwapCardsAnimated(CardGroup pGroup, short pIndex0, short pIndex1, float pSpeed, CountAction pCardMoveCallBack, bool pbCancelledOK)
		{
			if (Animations[cardIndex].IsLocked)
			{
				Log2.LogStep("Animation already On") ;
				return false ;
			}

			if (pSpeed <= 0)
			{
				Log2.LogStep("Invalid Speed") ;
				return false ;
			}

			if (pGroup == null)
				return false ;

			if (pIndex0 < 0 || pIndex1 < 0 || pIndex0 >= pGroup.GetNumCards() || pIndex1 >= pGroup.GetNumCards())
			{
				Log2.LogStep("Invalid Parameters") ;
				return false ;
			}

			// Stacked groups are the only alignment refused here.
			if (pGroup.GroupData.Align == CardGroup.AlignType.Stacked)
			{
				Log2.LogStep("Not supported for that alignment") ;
				return false ;
			}
			
			Animations[cardIndex] = new CardPile(2) ;
			Animations[cardIndex].Cards[0].Index = pIndex0 ;
			Animations[cardIndex].Cards[1].Index = pIndex1 ;
			Animations[cardIndex].Cards[0].Layer = pIndex1 ;
			Animations[cardIndex].Cards[1].Layer = pIndex0 ;

			Animations[cardIndex].Cards[0].Card = new Card(pGroup.CardAt(pIndex0), false) ;
			Animations[cardIndex].Cards[1].Card = new Card(pGroup.CardAt(pIndex1), false) ;
			Animations[cardIndex].Cards[0].NextCard = new Card(pGroup.CardAt(pIndex1), false) ;
			Animations[cardIndex].Cards[1].NextCard = new Card(pGroup.CardAt(pIndex0), false) ;

			if (pbCancelledOK)
			{
				Animations[cardIndex].Cards[0].NextCard.ResetBackAnimPercent() ;
				Animations[cardIndex].Cards[1].NextCard.ResetBackAnimPercent() ;
			}
			Animations[cardIndex].Cards[0].Group = pGroup ;
			Animations[cardIndex].Cards[1].Group = pGroup ;
			// With a null TargetGroup, StartAnimation uses the group's own position and angle at
			// both ends, so only the cards' own states differ.
			Animations[cardIndex].Cards[0].TargetGroup = null ;
			Animations[cardIndex].Cards[1].TargetGroup = null ;
			
			Animations[cardIndex].Direction = AnimationKind.Swap ;
			Animations[cardIndex].Rows = 2 ;
			Animations[cardIndex].Cards[0].IsVisible = true ;
			Animations[cardIndex].Cards[1].IsVisible = true ;
			Animations[cardIndex].IsDealt = pGroup.GroupData.RotateReverse ;
   			
			// Fresh PrevCard objects are created because StartAnimation marks every PrevCard as
			// animating.
			for (int i = 0 ; i < Animations[cardIndex].Cards.Length ; i++)
			{
				Animations[cardIndex].Cards[i].PrevCard = new Card(this) ;
			}

			return StartAnimation(pSpeed, pCardMoveCallBack) ;
		}
		
		
		/// <summary>
		/// Starts a Deal pile whose cards are filled by the caller, not from groups.
		/// UpdateAnimation drives it through RunCallbacks, and the removed and updated callbacks
		/// are stored on the pile for that.
		/// </summary>
		public bool BeginAnimation(int pNumCards, float pSpeed, CardIndexAction pInitFunc, CardIndexAction pCardRemovedFunc, CardRefAction pCardInitFunc, CardRefAction pCardUpdatedFunc, CountAction pCardMoveCallBack, bool pbCancelledOK)
		{
			if (Animations[cardIndex].IsLocked)
			{
				Log2.LogStep("Animation already On") ;
				return false ;
			}

			if (pSpeed <= 0)
			{
				Log2.LogStep("Invalid Speed") ;
				return false ;
			}

			if (pNumCards <= 0)
			{
				Log2.LogStep("Invalid num cards " + pNumCards.ToString()) ;
				return false ;
			}

			Animations[cardIndex] = new CardPile(pNumCards) ;
			Animations[cardIndex].Rows = pNumCards ;
			Animations[cardIndex].OnCardRemoved = pCardRemovedFunc ;
			Animations[cardIndex].OnCardUpdated = pCardUpdatedFunc ;
			Animations[cardIndex].Direction = AnimationKind.Deal ;
			Animations[cardIndex].IsDealt = false ;

			for (int i = 0 ; i < Animations[cardIndex].Cards.Length ; i++)
			{
				Animations[cardIndex].Cards[i].PrevCard = new Card(this) ;
			}

			// The pile is locked before the init callbacks run, so they can call
			// SetAnimationOffsets or SetAnimationFaceUp, which need a running slot.
			if (!StartAnimation(pSpeed, pCardMoveCallBack))
				return false ;

			if (pInitFunc != null)
				pInitFunc(cardIndex) ;

			if (pCardInitFunc != null)
			{
				// Each entry is passed by reference, so the callback edits the CardData stored in
				// the pile itself.
				for (int i = 0 ; i < pNumCards ; i++)
					pCardInitFunc(i, ref Animations[cardIndex].Cards[i]) ;
			}

			return true ;
		}


		/// <summary>
		/// Writes to every entry of the current slot, whatever pAnimNum is. Values are stored one
		/// higher, with a negative input stored as 0; for example, pAnimNum 2 gives Id 3 and
		/// pCardControl −1 gives Slot 0.
		/// </summary>
		public bool SetAnimationOffsets(int pAnimNum, int pCardControl)
		{
			if (!Animations[cardIndex].IsLocked)
			{
				Log2.LogStep("Animation not On") ;
				return false ;
			}

			for (int i = 0 ; i < Animations[cardIndex].GetCount() ; i++)
			{
				if (pAnimNum >= 0)
					Animations[cardIndex].Cards[i].Id = pAnimNum+1 ;
				else
					Animations[cardIndex].Cards[i].Id = 0 ;

				if (pCardControl >= 0)
					Animations[cardIndex].Cards[i].Slot = pCardControl+1 ;
				else
					Animations[cardIndex].Cards[i].Slot = 0 ;
			}

			return true ;
		}


		/// <summary>
		/// Frees a slot and reports the end. The two pile callbacks run only when pbFuncCallBacks
		/// is set. The slot's handler from SetAnimationHandler and the state callback always run.
		/// </summary>
		public void StopAnimation(int pAnimNum, bool pbFuncCallBacks)
		{
			if (pAnimNum < 0 || pAnimNum >= 4)
			{
				Log2.LogStep("Bad animation number " + pAnimNum.ToString()) ;
				return ;
			}

			CardPile lAnimInfo = Animations[pAnimNum] ;
			CountAction lEndFunc = lAnimInfo.OnCountChanged ;
			CardIndexAction lAddedFunc = lAnimInfo.OnCardAdded ;

			// The callbacks are read first and the slot is emptied before any of them run. A
			// callback that starts a new animation in this slot is therefore not refused as
			// already running, and is not wiped afterwards.
			Animations[pAnimNum] = new CardPile(0) ;

			if (pbFuncCallBacks && lEndFunc != null)
				lEndFunc(pAnimNum) ;
			if (pbFuncCallBacks && lAddedFunc != null)
				lAddedFunc(pAnimNum) ;

			AnimationHandlers[pAnimNum]?.Invoke(pAnimNum) ;

			suitCounter?.Invoke(pAnimNum, false, true) ;
		}


		/// <summary>
		/// This stops the slot that SetAnimationIndex chose.
		/// </summary>
		public void StopCurrent(bool pbFuncCallBacks)
		{
			StopAnimation(cardIndex, pbFuncCallBacks) ;
		}
		

		/// <summary>
		/// Empties the slot without the end callbacks or the slot handler, but still notifies the
		/// state callback.
		/// </summary>
		public void ClearAnimation(int pAnimNum)
		{
			if (pAnimNum < 0 || pAnimNum >= 4)
			{
				Log2.LogStep("Bad animation number " + pAnimNum.ToString()) ;
				return ;
			}

			Animations[pAnimNum] = new CardPile(0) ;

			suitCounter?.Invoke(pAnimNum, false, true) ;
		}
		

		public void ClearAllAnimations()
		{
			for (int i = 0 ; i < 4 ; i++)
				ClearAnimation(i) ;
		}
		

		/// <summary>
		/// Advances all four slots. A false result comes only from an out-of-range index, which
		/// this loop never passes.
		/// </summary>
		public bool UpdateAll()
		{
			bool lResult = true ;

			for (int i = 0 ; i < 4 ; i++)
			{
				if (!UpdateAnimation(i))
					lResult = false ;
			}

			return lResult ;
		}


		public bool UpdateAnimation(int pAnimNum)
		{
			if (pAnimNum < 0 || pAnimNum >= 4)
			{
				Log2.LogStep("Bad animation number " + pAnimNum.ToString()) ;
				return false ;
			}

			CardPile lAnimInfo = Animations[pAnimNum] ;
			
			// An idle slot counts as successfully updated.
			if (!lAnimInfo.IsLocked)
				return true ;
			
			switch (lAnimInfo.Direction)
			{
				case AnimationKind.Move:
					// IsHidden marks moves done together, IsSelectable marks per-card moves that
					// need InitializeAnimation, and all other moves use StepMoveAnimation.
					if (lAnimInfo.IsHidden)
						AnimateDeal(pAnimNum) ;
					else if (lAnimInfo.IsSelectable)
						AnimateSingleCard(pAnimNum) ;
					else
						StepMoveAnimation(pAnimNum) ;

					// Selectable moves finish when IsDraggable becomes true. Others finish when
					// Columns reaches the card count or Rows drops to 0 or below.
					if ((lAnimInfo.IsSelectable && lAnimInfo.IsDraggable) || (!lAnimInfo.IsSelectable && (lAnimInfo.Columns >= lAnimInfo.GetCount() || lAnimInfo.Rows <= 0)))
					{
						for (int i = 0 ; i < lAnimInfo.GetCount() ; i++)
						{
							CardData lDetail = lAnimInfo.Cards[i] ;
							if (lDetail.Group != null)
							{
								bool lbRemoved ;
								// Flagged cards are removed one at a time. After each removal the
								// indices shift, so the inner scan is ended by pushing j past the
								// count, and the outer loop rescans until no flagged card is left.
								do
								{
									lbRemoved = false ;
									CardGroup lGroup = lDetail.Group ;
									for (short j = 0 ; j < lGroup.GetNumCards() ; j++)
									{
										if (lDetail.Group.CardAt(j).RemoveAfterAnim)
										{
											lGroup.RemoveCard(j, false) ;
											j = (short)(lGroup.GetNumCards()+1) ;
											lbRemoved = true ;
										}
									}
								} while (lbRemoved) ;
							}
						}

						// Cleanup happens before StopAnimation, so the completion callbacks see
						// the groups without the cards marked for removal.
						StopAnimation(pAnimNum, true) ;
						return true ;
					}
					return true ;
				// Arced, Swap, Gather and Deal piles are only stepped here; ending them is left to
				// their animators or to an explicit StopAnimation.
				case AnimationKind.Arced:
					AnimateTransfer(pAnimNum) ;
					return true ;
				case AnimationKind.Swap:
					AnimateFlip(pAnimNum) ;
					return true ;
				case AnimationKind.Gather:
					AnimateCollect(pAnimNum) ;
					return true ;
				case AnimationKind.Deal:
					RunCallbacks(pAnimNum) ;
					return true ;
				// An unknown kind is stopped at once, with callbacks, so the slot does not stay
				// locked.
				default:
					Log2.LogStep("Unknown anim type") ;
					StopAnimation(pAnimNum, true) ;
					return true ;
			}
		}
	}
}
