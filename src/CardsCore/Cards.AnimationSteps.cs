/*
 * Steps card-movement animations kept in the four Animations slots, numbered 0 to 3. Each style
 * has its own per-frame method: staggered move, one-card stream, deal, arced transfer, two-card
 * swap and gather. Every CardData tracks its state in Facing, where 0 means not yet set up. Its
 * progress is Angle, which runs from 0 to 1 and grows by floatHolder.A() times a speed times
 * GameProgram.DeltaSeconds. On setup a stepper records the start pose and the destination and
 * keeps their difference; UpdateCardPosition then interpolates from that each frame until the card
 * is committed and StopAnimation ends the slot. Reset, DLC queries, face-sheet writing and
 * forwarding aliases share the class.
 */
using System;
using Microsoft.Xna.Framework;
using Utilities;

namespace CardsCore
{
	public partial class Cards
	{
		// Animate Animation Update
		public void StepMoveAnimation(int animation)
		{
			if (animation < 0 || animation >= 4)
			{
				Log2.LogStep("Bad animation number " + animation.ToString());
				return;
			}

			CardPile pile = Animations[animation];

			for (int i = 0; i < pile.Rows; i++)
			{
				// Stops once the window runs past the end of the pile, so the last few frames work
				// on fewer than Rows cards.
				if (i + pile.Columns >= pile.GetCount())
				{
					break;
				}

				CardData data = pile.Cards[i + pile.Columns];
				CardGroup fromGroup = data.Group;
				CardGroup toGroup = data.TargetGroup;
				if (fromGroup == null || toGroup == null)
				{
					Log2.LogNoteH(null);
					StopAnimation(animation, true);
					return;
				}

				// Facing 0 means this entry has not been set up, so this branch runs once per
				// card. It records where the card starts and takes it out of its source group.
				if (data.Facing == 0)
				{
					data.Facing = 1;
					data.Angle = 0f;

					// Index must lie in [0, fromGroup.f()); otherwise the whole slot is stopped
					// instead of moving a card that is not there.
					if (data.Index < 0 || data.Index >= fromGroup.f())
					{
						Log2.LogStep("Bad from card");
						StopAnimation(animation, true);
						return;
					}

					data.Offset = data.Card.O();
					data.EndPos = data.Card.Rotation;

					// When the card is the last one in the source group, that group's NumCards is
					// decreased and B(true) is called. A card from the middle of the group is only
					// marked with Fh.
					if (data.Index == fromGroup.f() - 1)
					{
						fromGroup.GroupData.NumCards--;
						fromGroup.B(true);
					}
					else
					{
						fromGroup.B(data.Index).Fh = true;
					}

					data.Spread = data.Offset;
					data.Tilt = data.EndPos;

					// A Layer of 0 or more takes the destination pose from the target group's card
					// at that layer and from NextCard's rotation. A Layer of -1 means the
					// destination is the origin. Any other negative value logs and returns without
					// stopping the slot.
					if (data.Layer >= 0)
					{
						data.Target = toGroup.A(data.Layer, true).Position;
						data.Anchor = data.NextCard.Rotation;
					}
					else
					{
						if (data.Layer == -1)
						{
							data.Target = Vector3.Zero;
							data.Anchor = Vector3.Zero;
						}
						else
						{
							Log2.LogStep("Bad to num " + data.Layer.ToString() + ".");
							return;
						}
					}

					// Stores the per-unit deltas that UpdateCardPosition multiplies by Angle. For
					// example, Offset.X 10 and Target.X 30 give StartPos.X 20, so at Angle 0.5 the
					// card sits at X 20.
					data.StartPos.X = data.Target.X - data.Offset.X;
					data.StartPos.Y = data.Target.Y - data.Offset.Y;
					data.StartPos.Z = data.Target.Z - data.Offset.Z;
					data.Origin.X = data.Anchor.X - data.EndPos.X;
					data.Origin.Y = data.Anchor.Y - data.EndPos.Y;
					data.Origin.Z = data.Anchor.Z - data.EndPos.Z;

					// Only the head of the window starts moving right away. The other cards get
					// Facing 2 and stay hidden, so they wait for the card in front of them.
					if (i == 0)
					{
						data.Facing = 1;
						data.IsVisible = true;
					}
					else
					{
						data.Facing = 2;
						data.IsVisible = false;
					}

					UpdateCardPosition(animation, i + pile.Columns);

					RaiseCardEvent(data.Id, AnimationKind.Move, data, true);
				}
				else
				{
					if (data.Facing == 1)
					{
						data.Angle += floatHolder.A() * data.Speed * GameProgram.DeltaSeconds;
					}
					else if (pile.Cards[i + pile.Columns - 1].Angle > 1f / pile.Rows)
					{
						data.Facing = 1;
						data.IsVisible = true;
					}

					// Below 1 the card is still in flight. From 1 on it lands in this same frame.
					if (data.Angle < 1f)
					{
						UpdateCardPosition(animation, i + pile.Columns);
					}
					else
					{
						data.IsVisible = false;
						// Landing is allowed when Layer is -1, when source and target are the same
						// group, or when toGroup.f() equals Layer or Layer - 1. With Layer 5,
						// counts of 4 or 5 pass and a count of 3 stops the slot.
						if (data.Layer != -1 && toGroup.f() != data.Layer && !ReferenceEquals(toGroup, fromGroup) && toGroup.f() != data.Layer - 1)
						{
							Log2.LogStep("Unmatched to cards");
							StopAnimation(animation, true);
							return;
						}

						if (toGroup.f() >= toGroup.R())
						{
							Log2.LogStep("Too many cards in to group");
							StopAnimation(animation, true);
							return;
						}

						// Before the card is added, it takes NextCard's IsFaceUp. FC and Fb are
						// copied as well, but only when a real layer was given.
						data.Card.IsFaceUp = data.NextCard.IsFaceUp;
						if (data.Layer != -1)
						{
							data.Card.FC = data.NextCard.FC;
							data.Card.Fb = data.NextCard.Fb;
						}

						toGroup.A(data.Card, false, true, true);

						// Only the landing of the head card moves the window forward. On the next
						// frame index 0 then refers to the card that was behind it.
						if (i == 0)
						{
							pile.Columns++;
						}

						RaiseCardEvent(data.Slot, AnimationKind.Move, data, false);
					}
				}
			}
		}

		/// <summary>
		/// Checks and prepares every entry before a move starts and returns false on the first bad
		/// entry. Three passes run in order: compute each destination, then call U() and A(0, …) on
		/// each target group that differs from the source, then give every card the first card's
		/// Speed.
		/// </summary>
		public bool InitializeAnimation(int animation)
		{
			if (animation < 0 || animation >= 4)
			{
				Log2.LogStep("Bad animation number " + animation.ToString());
				return false;
			}

			CardPile pile = Animations[animation];

			for (int i = 0; i < pile.GetCount(); i++)
			{
				CardData data = pile.Cards[i];
				CardGroup fromGroup = data.Group;
				CardGroup toGroup = data.TargetGroup;
				if (data == null || fromGroup == null || toGroup == null)
				{
					Log2.LogNoteH(null);
					return false;
				}

				// For a move between groups, the card is added to the target group while it shows
				// NextCard's facing, and then its own facing is put back. The facing is swapped
				// again while the destination pose is read, so the pose matches the facing the
				// card will land with.
				if (!ReferenceEquals(toGroup, fromGroup))
				{
					// A Layer of 0 or more must equal toGroup.f(). Otherwise the planned layer
					// does not line up with where the card goes in.
					if (data.Layer >= 0 && toGroup.f() != data.Layer)
					{
						Log2.LogStep("Unmatched to cards");
						return false;
					}

					if (toGroup.f() >= toGroup.R())
					{
						Log2.LogStep("Too many cards in to group");
						return false;
					}

					bool wasFaceUp = data.Card.IsFaceUp;
					data.Card.IsFaceUp = data.NextCard.IsFaceUp;
					toGroup.A(data.Card, false, true, true);
					data.Card.IsFaceUp = wasFaceUp;
					bool savedFaceUp = data.Card.IsFaceUp;
					data.Card.IsFaceUp = data.NextCard.IsFaceUp;
					if (data.Layer >= 0)
					{
						data.Target = toGroup.A(data.Layer, true).Position;
						data.Anchor = data.NextCard.Rotation;
					}
					else
					{
						data.Target = Vector3.Zero;
						data.Anchor = Vector3.Zero;
					}

					data.Card.IsFaceUp = savedFaceUp;
				}
				else
				{
					// Inside one group only a card that stays in place is accepted, that is Index
					// == Layer, and Index must lie in [0, fromGroup.f()).
					if (data.Index != data.Layer)
					{
						Log2.LogStep("Different cards in same group not supported.");
						return false;
					}

					if (data.Index < 0 || data.Index >= fromGroup.f())
					{
						Log2.LogStep("Bad card num: " + data.Index.ToString() + " (" + fromGroup.f().ToString() + ")");
						return false;
					}

					data.Target = fromGroup.A(data.Layer, true).Position;
					data.Anchor = data.NextCard.Rotation;
				}
			}

			for (int j = 0; j < pile.GetCount(); j++)
			{
				CardData entry = pile.Cards[j];
				CardGroup group = entry.TargetGroup;
				if (entry == null || group == null)
				{
					Log2.LogStep("Internal Error 2");
					return false;
				}

				if (!ReferenceEquals(entry.TargetGroup, entry.Group))
				{
					group.U();
					group.A(0, false, 0f, 0f, 0f, 0f, false);
				}
			}

			// Starts at 1, so every card takes Cards[0].Speed and the whole batch moves at the
			// head card's pace.
			for (int k = 1; k < pile.GetCount(); k++)
			{
				pile.Cards[k].Speed = pile.Cards[0].Speed;
			}

			return true;
		}

		/// <summary>
		/// Streams cards one at a time, which requires pile.Rows == 1. OffsetY adds up fractional
		/// launches, and each whole unit it passes starts one more card. Every started card
		/// advances on its own, and IsDraggable is set once all of them have landed.
		/// </summary>
		public void AnimateSingleCard(int animation)
		{
			if (animation < 0 || animation >= 4)
			{
				Log2.LogStep("Bad animation number " + animation.ToString());
				return;
			}

			CardPile pile = Animations[animation];

			if (pile.Rows != 1)
			{
				Log2.LogStep("Only one card at a time supported");
				StopAnimation(animation, true);
				return;
			}

			if (pile.Columns < pile.GetCount())
			{
				// OffsetY grows by weight × floatHolder.A() × DeltaSeconds. If it goes from 2.7 to
				// 3.1 while Columns is 2, the while loop launches card 2 and stops with Columns at
				// 3.
				pile.OffsetY += weight * floatHolder.A() * GameProgram.DeltaSeconds;
				while (pile.Columns < (int)pile.OffsetY && pile.Columns < pile.GetCount())
				{
					CardData data = pile.Cards[pile.Columns];
					CardGroup fromGroup = data.Group;
					CardGroup toGroup = data.TargetGroup;
					if (data == null || fromGroup == null || toGroup == null)
					{
						Log2.LogNoteH(null);
						return;
					}

					data.Facing = 1;
					data.IsVisible = true;
					data.Angle = 0f;
					data.Offset = data.Card.Position;
					data.EndPos = data.Card.Rotation;

					// A card only leaves its source group when the target group is a different
					// one. A move within one group keeps the card where it is until it lands.
					if (!ReferenceEquals(data.Group, data.TargetGroup))
					{
						if (data.Index < 0 || data.Index >= fromGroup.f())
						{
							Log2.LogStep("Bad from card");
							StopAnimation(animation, true);
							return;
						}

						if (data.Index == fromGroup.f() - 1)
						{
							fromGroup.GroupData.NumCards--;
							fromGroup.B(true);
						}
						else
						{
							Card card = fromGroup.B(data.Index);
							if (card == null)
							{
								Log2.LogStep("No fc.");
								StopAnimation(animation, true);
								return;
							}

							card.Fh = true;
						}
					}

					data.Spread = data.Offset;
					data.Tilt = data.EndPos;

					data.StartPos.X = data.Target.X - data.Offset.X;
					data.StartPos.Y = data.Target.Y - data.Offset.Y;
					data.StartPos.Z = data.Target.Z - data.Offset.Z;
					data.Origin.X = data.Anchor.X - data.EndPos.X;
					data.Origin.Y = data.Anchor.Y - data.EndPos.Y;
					data.Origin.Z = data.Anchor.Z - data.EndPos.Z;

					UpdateCardPosition(animation, pile.Columns);

					RaiseCardEvent(data.Id, AnimationKind.Move, data, true);

					pile.Columns++;
				}
			}

			// Second pass over every entry: cards with Facing 1 move forward, and cards whose
			// Angle reaches 1 are committed and set to Facing 2.
			bool anyFinished = false;
			for (int i = 0; i < pile.GetCount(); i++)
			{
				CardData entry = pile.Cards[i];
				CardGroup fromGroup = entry.Group;
				CardGroup toGroup = entry.TargetGroup;
				if (entry == null || fromGroup == null || toGroup == null)
				{
					Log2.LogNoteH(null);
					StopAnimation(animation, true);
					return;
				}

				if (entry.Facing == 1)
				{
					entry.Angle += floatHolder.A() * entry.Speed * GameProgram.DeltaSeconds;
					if (entry.Angle >= 1f)
					{
						entry.IsVisible = false;
						// Between groups the card is appended to toGroup after the same layer and
						// capacity checks used by StepMoveAnimation. Within one group, NextCard is
						// passed through A to the card found at Layer.
						if (!ReferenceEquals(entry.Group, entry.TargetGroup))
						{
							if (entry.Layer != -1 && toGroup.f() != entry.Layer && !ReferenceEquals(toGroup, fromGroup) && toGroup.f() != entry.Layer - 1)
							{
								Log2.LogStep("Unmatched to cards");
								StopAnimation(animation, true);
								return;
							}

							if (toGroup.f() >= toGroup.R())
							{
								Log2.LogStep("Too many cards in to group");
								StopAnimation(animation, true);
								return;
							}

							entry.Card.IsFaceUp = entry.NextCard.IsFaceUp;
							toGroup.A(entry.Card, false, true, true);
						}
						else
						{
							Card target = toGroup.B(entry.Layer);
							if (target == null)
							{
								Log2.LogStep("Bad to num: " + entry.Layer.ToString() + " (" + toGroup.f().ToString() + ").");
								StopAnimation(animation, true);
								return;
							}

							target.A(entry.NextCard, false, true, true);
						}

						RaiseCardEvent(entry.Slot, AnimationKind.Move, entry, false);
						entry.Facing = 2;
						anyFinished = true;
					}
					else
					{
						UpdateCardPosition(animation, i);
					}
				}
			}

			// Only when a card landed in this frame is the pile scanned for completion. Setting j
			// to GetCount() ends that scan at the first card that is not done.
			if (anyFinished)
			{
				bool allDone = true;

				for (int j = 0; j < pile.GetCount(); j++)
				{
					if (pile.Cards[j].Facing != 2)
					{
						allDone = false;
						j = pile.GetCount();
					}
				}

				if (allDone)
				{
					pile.IsDraggable = true;
				}
			}
		}

		/// <summary>
		/// Deals every card in the pile to Cards[0].TargetGroup as one group. Setup and launch
		/// happen on the first frame. After that all cards move together, and progress is judged
		/// only by the first card's Angle.
		/// </summary>
		public void AnimateDeal(int animation)
		{
			if (animation < 0 || animation >= 4)
			{
				Log2.LogStep("Bad animation number " + animation.ToString());
				return;
			}

			CardPile pile = Animations[animation];
			CardData first = pile.Cards[0];

			if (pile.GetCount() < 1)
			{
				Log2.LogStep("No Cards");
				StopAnimation(animation, true);
				return;
			}

			CardGroup toGroup = pile.Cards[0].TargetGroup;

			if (toGroup == null)
			{
				Log2.LogNoteH(null);
				StopAnimation(animation, true);
				return;
			}

			// The first frame is detected by the first card alone. All cards are reset, their
			// start poses recorded, and each is removed from its source group before any is added
			// to the target.
			if (first.Facing == 0)
			{
				for (int i = 0; i < pile.GetCount(); i++)
				{
					CardData entry = pile.Cards[i];
					entry.Facing = 1;
					entry.Angle = 0;
				}

				for (int i = 0; i < pile.GetCount(); i++)
				{
					CardData entry = pile.Cards[i];
					entry.Offset = entry.Card.Position;
					entry.EndPos = entry.Card.Rotation;
					entry.Spread = entry.Offset;
					entry.Tilt = entry.EndPos;
				}

				for (int i = 0; i < pile.GetCount(); i++)
				{
					CardData entry = pile.Cards[i];
					if (entry.Group != null)
					{
						entry.Group.RemoveCard(entry.Index, true);
					}
				}

				for (int i = 0; i < pile.GetCount(); i++)
				{
					// Each card is added to the target group in pile order. The new last card then
					// takes Fb, FC, FE and Fe from a source entry: in the same order when Mode is
					// 1, and in reverse order otherwise.
					toGroup.A(pile.Cards[i].Card, false, true, true);

					CardData source;
					if (pile.Mode == 1)
					{
						source = pile.Cards[i];
					}
					else
					{
						source = pile.Cards[pile.GetCount() - i - 1];
					}

					Card added = toGroup.A(toGroup.f() - 1, false);
					if (added != null)
					{
						added.Fb = source.Card.Fb;
						added.FC = source.Card.FC;
						added.FE = source.Card.FE;
						added.Fe = source.Card.Fe;
					}
				}

				// The destination poses are read from NextCard after this layout call and before
				// U() runs once per card, so this order has to stay.
				toGroup.A(0, false, 0f, 0f, 0f, 0f, false);

				for (int i = 0; i < pile.GetCount(); i++)
				{
					CardData entry = pile.Cards[i];
					entry.Target = entry.NextCard.Position;
					entry.Anchor = entry.NextCard.Rotation;
				}

				for (int i = 0; i < pile.GetCount(); i++)
				{
					toGroup.U();
				}

				for (int i = 0; i < pile.GetCount(); i++)
				{
					CardData entry = pile.Cards[i];
					entry.StartPos.X = entry.Target.X - entry.Offset.X;
					entry.StartPos.Y = entry.Target.Y - entry.Offset.Y;
					entry.StartPos.Z = entry.Target.Z - entry.Offset.Z;
					entry.Origin.X = entry.Anchor.X - entry.EndPos.X;
					entry.Origin.Y = entry.Anchor.Y - entry.EndPos.Y;
					entry.Origin.Z = entry.Anchor.Z - entry.EndPos.Z;
					entry.Facing = 1;
					entry.IsVisible = true;
					UpdateCardPosition(animation, i);
				}

				CardData started = pile.Cards[0];
				RaiseCardEvent(started.Id, AnimationKind.Move, started, true);
				return;
			}

			for (int i = 0; i < pile.GetCount(); i++)
			{
				CardData entry = pile.Cards[i];
				entry.Angle += floatHolder.A() * entry.Speed * GameProgram.DeltaSeconds;
			}

			// Until the first card reaches 1 all cards are only repositioned. When it does, every
			// card is committed in the same frame.
			if (first.Angle < 1f)
			{
				for (int i = 0; i < pile.GetCount(); i++)
				{
					UpdateCardPosition(animation, i);
				}

				return;
			}

			first.IsVisible = false;
			// Commits in pile order when Mode is 1 and in reverse order otherwise, the same order
			// used during setup. Each card takes five attributes from NextCard, then m() is
			// called, and then it is added to the target group.
			for (int i = 0; i < pile.GetCount(); i++)
			{
				CardData entry;
				if (pile.Mode == 1)
				{
					entry = pile.Cards[i];
				}
				else
				{
					entry = pile.Cards[pile.GetCount() - i - 1];
				}

				entry.Card.Fa = entry.NextCard.Fa;
				entry.Card.FA = entry.NextCard.FA;
				entry.Card.IsFaceUp = entry.NextCard.IsFaceUp;
				entry.Card.Fb = entry.NextCard.Fb;
				entry.Card.FC = entry.NextCard.FC;
				entry.Card.m();
				toGroup.A(entry.Card, true, true, true);
			}

			pile.Columns = pile.GetCount();

			CardData finished = pile.Cards[0];
			RaiseCardEvent(finished.Slot, AnimationKind.Move, finished, false);
		}

		/// <summary>
		/// Moves each card along an arc to its NextCard pose while it stays in its own group. Speed
		/// comes from pile.Radius, not from the card's Speed. The slot stops on the first frame in
		/// which no card was set up or moving.
		/// </summary>
		public void AnimateTransfer(int animation)
		{
			if (animation < 0 || animation >= 4)
			{
				Log2.LogStep("Bad animation number " + animation);
				return;
			}

			CardPile pile = Animations[animation];

			bool active = false;
			for (int i = 0; i < pile.GetCount(); i++)
			{
				CardData data = pile.Cards[i + pile.Columns];
				CardGroup fromGroup = data.Group;
				if (data == null || fromGroup == null)
				{
					Log2.LogNoteH(null);
					StopAnimation(animation, true);
					return;
				}
				if (fromGroup.f() <= 0)
				{
					Log2.LogStep("No cards in from group");
					StopAnimation(animation, true);
					return;
				}

				if (data.Facing == 0)
				{
					data.Angle = 0f;
					data.Offset = data.Card.Position;
					data.EndPos = data.Card.Rotation;
					data.Spread = data.Offset;
					data.Tilt = data.EndPos;

					data.Target = data.NextCard.Position;
					data.Anchor = data.NextCard.Rotation;

					data.StartPos.X = data.Target.X - data.Offset.X;
					data.StartPos.Y = data.Target.Y - data.Offset.Y;
					data.StartPos.Z = data.Target.Z - data.Offset.Z;
					data.Origin.X = data.Anchor.X - data.EndPos.X;
					data.Origin.Y = data.Anchor.Y - data.EndPos.Y;
					data.Origin.Z = data.Anchor.Z - data.EndPos.Z;

					data.Facing = 1;

					active = true;

					UpdateCardPosition(animation, i + pile.Columns);

					// Each frame the interpolated Spread and Tilt are also applied to the card at
					// index i of the source group.
					Card card = fromGroup.A(i);
					Vector3? position = data.Spread;
					Vector3? rotation = data.Tilt;
					card.A(in position, in rotation);

					// When the final facing differs from the current one, the source card gets ez
					// set.
					if (data.NextCard.IsFaceUp != data.Card.IsFaceUp)
					{
						fromGroup.A(i).ez = true;
					}

					RaiseCardEvent(data.Id, AnimationKind.Arced, data, true);
				}
				else if (data.Facing == 1)
				{
					data.Angle += floatHolder.A() * pile.Radius * GameProgram.DeltaSeconds;
					if (data.Angle < 1f)
					{
						UpdateCardPosition(animation, i + pile.Columns);

						Card card = fromGroup.A(i);
						Vector3? position = data.Spread;
						Vector3? rotation = data.Tilt;
						card.A(in position, in rotation);
					}
					else
					{
						data.Facing = 2;
					}

					active = true;
				}
				else if (data.Facing == 2)
				{
					fromGroup.A(i, true).A(data.NextCard, false, true, true);
					fromGroup.B(true);
					data.Facing = 3;

					RaiseCardEvent(data.Slot, AnimationKind.Arced, data, false);
				}
			}

			if (!active)
			{
				// Before stopping, a pile that reports IsEmpty passes its stored Width, Height,
				// MinX and MaxX to the source group's A call.
				if (pile.GetCount() > 0 && pile.IsEmpty)
				{
					CardGroup group = pile.Cards[0].Group;
					if (group != null)
					{
						group.A(0, pile.Width, pile.Height, pile.MinX, pile.MaxX, false);
					}
				}

				StopAnimation(animation, true);
			}
		}

		/// <summary>
		/// Swaps two cards within one group, so only Cards[0] and Cards[1] are stepped. Facing runs
		/// 0 setup → 1 moving → 2 commit → 3 done, and the slot stops once both cards are at 3.
		/// </summary>
		public void AnimateFlip(int animation)
		{
			if (animation < 0 || animation >= 4)
			{
				Log2.LogStep("Bad animation number " + animation);
				return;
			}

			CardPile pile = Animations[animation];

			bool active = false;
			for (int i = 0; i < 2; i++)
			{
				CardData data = pile.Cards[i];
				CardGroup group = pile.Cards[i].Group;
				if (group == null)
				{
					Log2.LogNoteH(null);
					StopAnimation(animation, true);
					return;
				}
				// fromCard is the card at the entry's Index and receives the pose each frame.
				// toCard is the card at Layer and receives the landed card and its FA, Fa, Fb and
				// FC.
				Card fromCard = group.B(data.Index);
				Card toCard = group.A(data.Layer, true);

				switch (data.Facing)
				{
					case 3:
						continue;

					case 0:
						data.Offset = data.Card.Position;
						data.Target = data.NextCard.Position;
						data.StartPos.X = data.Target.X - data.Offset.X;
						data.StartPos.Y = data.Target.Y - data.Offset.Y;
						data.StartPos.Z = data.Target.Z - data.Offset.Z;

						data.EndPos = data.Card.Rotation;
						data.Anchor = data.NextCard.Rotation;
						data.Origin.X = data.Anchor.X - data.EndPos.X;
						data.Origin.Y = data.Anchor.Y - data.EndPos.Y;
						data.Origin.Z = data.Anchor.Z - data.EndPos.Z;

						data.Spread = data.Offset;
						data.Tilt = data.EndPos;
						data.Facing = 1;
						data.Angle = 0f;

						UpdateCardPosition(animation, i);
						fromCard.A(data.Spread, data.Tilt);
						RaiseCardEvent(data.Id, AnimationKind.Swap, data, true);

						active = true;
						continue;

					case 1:
						data.Angle += floatHolder.A() * pile.Radius * GameProgram.DeltaSeconds;
						if (data.Angle < 1f)
						{
							UpdateCardPosition(animation, i);
							fromCard.A(data.Spread, data.Tilt);
						}
						else
						{
							data.Facing = 2;
						}

						active = true;
						continue;

					case 2:
						data.IsVisible = false;
						toCard.A(data.Card, false, true, true);
						toCard.FA = data.NextCard.FA;
						toCard.Fa = data.NextCard.Fa;
						toCard.Fb = data.NextCard.Fb;
						toCard.FC = data.NextCard.FC;
						toCard.m();
						RaiseCardEvent(data.Slot, AnimationKind.Swap, data, false);
						data.Facing = 3;

						active = true;
						continue;
				}
			}

			if (!active)
			{
				StopAnimation(animation, true);
			}
		}

		/// <summary>
		/// Gathers the cards of several entries into their target groups. Start and end events are
		/// raised only for Cards[0]. After everything has landed, the first Layer+1 cards of the
		/// target group are rotated.
		/// </summary>
		public void AnimateCollect(int animation)
		{
			if (animation < 0 || animation >= 4)
			{
				Log2.LogStep("Bad animation number " + animation.ToString());
				return;
			}

			CardPile pile = Animations[animation];
			if (pile.GetCount() < 1)
			{
				Log2.LogStep("No Cards");
				StopAnimation(animation, true);
				return;
			}

			bool active = false;
			for (int i = 0; i < pile.GetCount(); i++)
			{
				CardData data = pile.Cards[i];
				CardGroup fromGroup = data.Group;
				CardGroup toGroup = data.TargetGroup;
				if (fromGroup == null || toGroup == null)
				{
					Log2.LogNoteH(null);
					StopAnimation(animation, true);
					return;
				}

				if (data.Facing == 0)
				{
					data.Facing = 1;
					data.Angle = 0f;

					if (fromGroup.f() < 1)
					{
						Log2.LogStep("Not enough cards");
						StopCurrent(true);
						return;
					}

					data.Offset = data.Card.Position;
					data.EndPos = data.Card.Rotation;
					data.Spread = data.Offset;
					data.Tilt = data.EndPos;

					// Every card lowers its source group's NumCards when it is set up, but B(true)
					// is called only for the first card.
					fromGroup.GroupData.NumCards--;
					if (i == 0)
					{
						fromGroup.B(true);
					}

					data.Target = data.NextCard.Position;
					data.Anchor = data.NextCard.Rotation;
					data.StartPos = data.Target - data.Offset;
					data.Origin = data.Anchor - data.EndPos;
					data.Facing = 1;
					data.IsVisible = true;

					UpdateCardPosition(animation, i);

					if (i == 0)
					{
						RaiseCardEvent(data.Id, AnimationKind.Gather, data, true);
					}

					active = true;
					continue;
				}

				data.Angle += floatHolder.A() * data.Speed * GameProgram.DeltaSeconds;
				if (data.Angle < 1f)
				{
					UpdateCardPosition(animation, i);
					active = true;
					continue;
				}

				// A landed card has its Angle pinned at 10000. On later frames Angle keeps growing
				// past that value and the card is skipped, so each card is added to toGroup only
				// once.
				if (!(data.Angle < 10000f))
				{
					continue;
				}

				data.Angle = 10000f;
				data.IsVisible = false;
				data.Card.IsFaceUp = data.NextCard.IsFaceUp;
				toGroup.A(data.Card, false, false, false);

				// After the add, the face of NextCard is copied onto the newest card in the target
				// group.
				CopyCardFace(toGroup.A(toGroup.f() - 1, true), data.NextCard);

				if (i == 0)
				{
					RaiseCardEvent(data.Slot, AnimationKind.Gather, data, false);
				}

				active = true;
			}

			if (active)
			{
				return;
			}

			CardData first = pile.Cards[0];
			CardGroup group = first.TargetGroup;
			if (group != null && group.f() > 0)
			{
				// Rotates positions 0..Layer of the target group. Card j-1 is passed card j
				// through A for j from 1 to Layer, and then the card at Layer receives saved. With
				// Layer 2 the calls run 0←1, 1←2, 2←saved. saved is built before the loop touches
				// card 0.
				Card saved = new Card(group.A(0), false);
				for (int j = 1; j <= first.Layer; j++)
				{
					Card previous = group.A(j - 1);
					Card next = group.A(j);
					previous.A(next, false, true, true);
				}

				group.B(first.Layer).A(saved, false, true, true);
				saved = null;
			}

			StopAnimation(animation, true);
		}

		/// <summary>
		/// Calls OnCardRemoved once with the slot number and then OnCardUpdated for each card by
		/// reference, so a handler can replace the CardData entries themselves.
		/// </summary>
		public void RunCallbacks(int animation)
		{
			if (animation < 0 || animation >= 4)
			{
				Log2.LogStep("Bad animation number " + animation.ToString());
				return;
			}

			CardPile pile = Animations[animation];

			if (pile.GetCount() < 1)
			{
				Log2.LogStep("No cards");
				StopAnimation(animation, true);
				return;
			}

			if (pile.OnCardRemoved != null)
			{
				pile.OnCardRemoved(animation);
			}

			if (pile.OnCardUpdated != null)
			{
				for (int i = 0; i < pile.GetCount(); i++)
				{
					pile.OnCardUpdated(i, ref pile.Cards[i]);
				}
			}
		}

		/// <summary>
		/// Sets the interpolated state at progress Angle as start + delta × Angle for Velocity,
		/// Opacity, Spread and Tilt. Spread.Z also gets a sin(Angle·π) arc with height StartPos.Z +
		/// depth, which is 0 at both ends and highest at Angle 0.5.
		/// </summary>
		public void UpdateCardPosition(int animation, int cardIndex)
		{
			if (animation < 0 || animation >= 4)
			{
				Log2.LogStep("Bad animation number " + animation.ToString());
				return;
			}

			CardPile pile = Animations[animation];
			CardData data = pile.Cards[cardIndex];
			data.Velocity.X = data.Scale.X * data.Angle + data.Position.X;
			data.Velocity.Y = data.Scale.Y * data.Angle + data.Position.Y;
			data.Velocity.Z = data.Scale.Z * data.Angle + data.Position.Z;

			data.Opacity = data.Depth * data.Angle + data.Width;

			data.Spread.X = data.StartPos.X * data.Angle + data.Offset.X;
			data.Spread.Y = data.StartPos.Y * data.Angle + data.Offset.Y;
			data.Tilt.X = data.Origin.X * data.Angle + data.EndPos.X;
			data.Tilt.Y = data.Origin.Y * data.Angle + data.EndPos.Y;
			data.Tilt.Z = data.Origin.Z * data.Angle + data.EndPos.Z;

			// An arced move with no change of facing goes in a straight line in Z and skips the
			// flip handling.
			if (pile.Direction == AnimationKind.Arced && data.Card.IsFaceUp == data.NextCard.IsFaceUp)
			{
				data.Spread.Z = data.StartPos.Z * data.Angle + data.Offset.Z;
				return;
			}

			float height = data.StartPos.Z + depth;
			if (pile.IsStacked)
			{
				Log2.LogStep("Vert rotate not supported");
			}
			else
			{
				// Turning face up sets Tilt.Y to π ∓ Angle·π, while turning face down gives
				// ±Angle·π; IsDealt picks the sign. An arced flip doubles the arc height.
				if (!data.Card.IsFaceUp && data.NextCard.IsFaceUp)
				{
					if (pile.IsDealt)
					{
						data.Tilt.Y = -data.Angle * 3.14159274f + 3.14159274f;
					}
					else
					{
						data.Tilt.Y = data.Angle * 3.14159274f + 3.14159274f;
					}

					if (pile.Direction == AnimationKind.Arced)
					{
						height *= 2f;
					}
				}
				else if (data.Card.IsFaceUp && !data.NextCard.IsFaceUp)
				{
					if (pile.IsDealt)
					{
						data.Tilt.Y = data.Angle * 3.14159274f;
					}
					else
					{
						data.Tilt.Y = -data.Angle * 3.14159274f;
					}

					if (pile.Direction == AnimationKind.Arced)
					{
						height *= 2f;
					}
				}
				else if (!data.Card.IsFaceUp || !data.NextCard.IsFaceUp)
				{
					data.Tilt.Y += 3.14159274f;
				}

				data.PrevCard.FH = 1;
			}

			// In a gather only card 0 and cards past Cards[0].Layer arc, at one fifth of the
			// height. Cards at indices 1..Layer move in a straight line.
			if (pile.Direction == AnimationKind.Gather)
			{
				if (cardIndex == 0)
				{
					data.Spread.Z = data.Offset.Z + data.StartPos.Z * data.Angle + (float)Math.Sin(data.Angle * 3.14159274f) * height * 0.2f;
				}
				else if (cardIndex > pile.Cards[0].Layer)
				{
					data.Spread.Z = data.Offset.Z + data.StartPos.Z * data.Angle + (float)Math.Sin(data.Angle * 3.14159274f) * height * 0.2f;
				}
				else
				{
					data.Spread.Z = data.Offset.Z + data.StartPos.Z * data.Angle;
				}

				return;
			}

			data.Spread.Z = data.Offset.Z + data.StartPos.Z * data.Angle + (float)Math.Sin(data.Angle * 3.14159274f) * height;
		}

		public void UpdateAllAnimations()
		{
			for (int animation = 0; animation < 4; animation++)
			{
				UpdateAnimationSlot(animation);
			}
		}

		/// <summary>
		/// Draws one animated card. An invisible entry is skipped. Otherwise the pile's group gets
		/// Velocity and Opacity, PrevCard takes the pose, and Shadow is passed along only when it
		/// is not zero.
		/// </summary>
		public void ApplyCardState(CardPile pile, in CardData data)
		{
			if (!data.IsVisible)
			{
				return;
			}

			pile.Group.A(in data.Velocity, data.Opacity);
			if (data.Shadow.X != 0f || data.Shadow.Y != 0f)
			{
				data.PrevCard.A(data.Spread, data.Tilt, data.Shadow);
			}
			else
			{
				data.PrevCard.A(data.Spread, data.Tilt);
			}

			DrawCard(pile.Group, 0, in data.PrevCard);
		}

		/// <summary>
		/// A slot number out of range logs and falls back to whether any slot is animating.
		/// IsAnyAnimating only passes 0..3, so the fallback does not recurse.
		/// </summary>
		public bool IsAnimating(int animation)
		{
			if (animation < 0 || animation >= 4)
			{
				Log2.LogStep("Bad animation number " + animation.ToString());
				return IsAnyAnimating();
			}

			return Animations[animation].IsLocked;
		}

		public bool HasAnyAnimation()
		{
			return IsAnyAnimating();
		}

		public bool IsAnyAnimating()
		{
			for (int animation = 0; animation < 4; animation++)
			{
				if (IsAnimating(animation))
				{
					return true;
				}
			}
			return false;
		}

		public bool HasController(int animation)
		{
			if (animation < 0 || animation >= 4)
			{
				Log2.LogStep("Bad animation number " + animation.ToString());
				return false;
			}

			return Animations[animation].OnCountChanged != null;
		}

		/// <summary>
		/// The field cardIndex is used here as the current slot number.
		/// </summary>
		public bool HasCurrentController()
		{
			return HasController(cardIndex);
		}

		public bool HasOverlay(int animation)
		{
			if (animation < 0 || animation >= 4)
			{
				Log2.LogStep("Bad animation number " + animation.ToString());
				return false;
			}

			return Animations[animation].OnCardAdded != null;
		}

		public bool HasCurrentOverlay()
		{
			return HasOverlay(cardIndex);
		}

		/// <summary>
		/// Installs handler as the slot's OnCountChanged. When onlyIfUnset is true and a handler is
		/// already set, nothing changes and false is returned, with a log line only if logIfSet is
		/// true. A null handler clears the slot.
		/// </summary>
		public bool TrySetController(int animation, CountAction handler, bool onlyIfUnset, bool logIfSet)
		{
			if (animation < 0 || animation >= 4)
			{
				Log2.LogStep("Bad animation number " + animation.ToString());
				return false;
			}

			CardPile pile = Animations[animation];

			if (pile.OnCountChanged != null && onlyIfUnset)
			{
				if (logIfSet)
				{
					Log2.LogStep("Already set");
				}

				return false;
			}

			pile.OnCountChanged = handler;
			return true;
		}

		public bool TrySetController(CountAction handler, bool onlyIfUnset, bool logIfSet)
		{
			return TrySetController(cardIndex, handler, onlyIfUnset, logIfSet);
		}

		public bool TrySetOverlay(int animation, CardIndexAction handler, bool onlyIfUnset, bool logIfSet)
		{
			if (animation < 0 || animation >= 4)
			{
				Log2.LogStep("Bad animation number " + animation.ToString());
				return false;
			}

			CardPile pile = Animations[animation];

			if (pile.OnCardAdded != null && onlyIfUnset)
			{
				if (logIfSet)
				{
					Log2.LogStep("Already set");
				}

				return false;
			}

			pile.OnCardAdded = handler;
			return true;
		}

		public bool TrySetOverlay(CardIndexAction handler, bool onlyIfUnset, bool logIfSet)
		{
			return TrySetOverlay(cardIndex, handler, onlyIfUnset, logIfSet);
		}

		/// <summary>
		/// Clears settings, paths, the player id, the cardEntry delegate, the decks and the discard
		/// pile. ClearState below rebuilds the menu items and clears only the paths flag, decks and
		/// discard pile.
		/// </summary>
		public void Reset()
		{
			IsSideSwapped = false;
			BackCardIndex = -1;
			PathsSetUp = false;
			DecksPath = null;
			playerId = null;
			GeneratedCardsDir = null;
			handSize = 0;
			cardEntry = null;
			RenderSettings = new CardFaceStyle(true);
			DeckSettingsData = new CardLayout();
			Decks.Clear();
			discardPile = null;
		}

		public void ClearState()
		{
			InitializeMenuItems();
			PathsSetUp = false;
			Decks.Clear();
			discardPile = null;
		}
		/// <summary>
		/// With no cardEntry delegate the pack counts as available, and IsDlcActivated does the
		/// same. HasDlcJustBeenPurchased instead reports false when the delegate is missing.
		/// </summary>
		internal bool IsDlcAvailable()
		{
			if (cardEntry == null)
			{
				return true;
			}
			else if (cardEntry(DecksPackDlcAction.IsAvailable))
			{
				return true;
			}

			return false;
		}

		internal bool IsDlcActivated()
		{
			if (cardEntry == null)
			{
				return true;
			}
			else if (cardEntry(DecksPackDlcAction.IsActivated))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// The members from here down are forwarders that pass their arguments straight to the
		/// method named in their body.
		/// </summary>
		private bool UpdateAnimationSlot(int animation) => UpdateAnimation(animation);

		private void Initialise() { InitCards(); Restart(); }

		private void InitialiseDecks() => InitializeMenuItems();

		private void ReleaseCardImage() => ClearImageBuffer();

		private bool GenerateCard(int suit, int rank) => DrawCard(suit, rank);

		private void j(int renderNumber) => DrawSheetCell(renderNumber);

		private float d() => GetCardWidth();

		private float E() => GetCardHeight();

		private bool SetSideSwapped(bool fourColours) => SetFourColumns(fourColours);

		public bool UseFourSuitColours() => IsFourColumns();

		public short GetDeckCount() => DeckCount();

		private bool SetDefaultGenerationSettings(int deck) => SelectDeck(deck);

		/// <summary>
		/// Writes the base file: every generated face (suit rows, ranks from 1 in columns) on one
		/// sheet, in the cell layout LoadSheet reads.
		/// </summary>
		private bool GenerateBaseFile()
		{
			App.Widgets.ColourBase sheet = null;
			for (int suit = 0; suit < 4; suit++)
			{
				for (int rank = 1; rank <= MaxPartIndex; rank++)
				{
					App.Widgets.ColourBase face = new App.Widgets.ColourBase();
					string path = OutputPath + "/" + GetRankSuitCode((Suit)suit, (Rank)rank) + ".tga";
					if (!face.Load(path, false))
					{
						Log2.LogStep("Could not read " + path);
						return false;
					}
					// The sheet is created once, sized from the first face read: MaxPartIndex
					// faces across and four down. The bounds checks below clip any later face that
					// is larger.
					if (sheet == null && !(sheet = new App.Widgets.ColourBase()).Create(face.Width * MaxPartIndex, face.Height * 4, 32))
					{
						return false;
					}
					// Rank r of suit s goes at x = (r-1)·width and y = s·height. With 64×96 faces,
					// rank 3 of suit 2 starts at (128, 192).
					int left = (rank - 1) * face.Width;
					int top = suit * face.Height;
					for (int y = 0; y < face.Height && top + y < sheet.Height; y++)
					{
						for (int x = 0; x < face.Width && left + x < sheet.Width; x++)
						{
							sheet.Pixels[(top + y) * sheet.Width + left + x] = face.Pixels[y * face.Width + x];
						}
					}
				}
			}
			return sheet.A(OutputPath + "/" + HeaderFileName);
		}

		public CardPile[] Piles => Animations;

		public bool isAnimGoingOn(int animation) => IsAnimating(animation);

		public bool G(int animation) => IsAnimating(animation);

		public bool isAnyAnimGoingOn() => IsAnyAnimating();

		public void prepareAnimation(int animation) => SetAnimationIndex(animation);

		public void A(sbyte animation) => SetAnimationIndex(animation);

		public void A(int animation) => SetAnimationIndex(animation);

		public DeckInfo A(short deck) => GetDeckByIndex(deck);

		public void A(CardFlagAction handler) => SetAnimationStateHandler(handler);

		public void A(DragState handler) => SetAnimationStartHandler(handler);

		public void A(CardEntry entry) => cardEntry = entry;

		public void A(in Engine.IDimension area) => SetViewportArea(in area);

		public void D() => ClearViewport();

		public bool moveCard(CardGroup fromGroup, int fromIndex, CardGroup toGroup, int toIndex, bool? resetRotation, float speed, CountAction callBack)
			=> MoveCardBetweenGroups(fromGroup, fromIndex, toGroup, toIndex, resetRotation, speed, callBack);

		public bool moveCardAt(CardGroup fromGroup, CardGroup toGroup, int fromIndex, bool? resetRotation, float speed, CountAction callBack, bool cancelledOK)
			=> MoveCardsAtPos(fromGroup, toGroup, fromIndex, resetRotation, speed, callBack, cancelledOK);

		public bool A(CardGroup fromGroup, CardGroup toGroup, int fromIndex, bool? resetRotation, float speed, CountAction callBack, bool cancelledOK)
			=> MoveCardsAtPos(fromGroup, toGroup, fromIndex, resetRotation, speed, callBack, cancelledOK);

		public bool moveCards(int numCards, int moveTogether, sbyte sortMoveType, CardGroup fromGroup, CardGroup toGroup, bool? resetRotation, float speed, CountAction callBack, bool cancelledOK)
			=> MoveCardRange(numCards, moveTogether, sortMoveType, fromGroup, toGroup, resetRotation, speed, callBack, cancelledOK);

		public bool A(int numCards, int moveTogether, bool doubleInsert, sbyte sortMoveType, CardGroup fromGroup, CardGroup toGroup, int fromIndex, bool? resetRotation, float speed, CountAction callBack, bool cancelledOK)
			=> StartMoveCards(numCards, moveTogether, doubleInsert, sortMoveType, fromGroup, toGroup, fromIndex, resetRotation, speed, callBack, cancelledOK);

		public bool swapCards(CardGroup group, short index0, short index1, float speed, CountAction callBack, bool cancelledOK)
			=> SwapCardsAnimated(group, index0, index1, speed, callBack, cancelledOK);

		public bool arrangeGroup(CardGroup group, float speed, sbyte flip, CountAction callBack, bool cancelledOK, bool inactiveSpin, float spinUp, float spinBetween, float spinDown, float maxSpinSecs)
			=> FanCards(group, speed, flip, callBack, cancelledOK, inactiveSpin, spinUp, spinBetween, spinDown, maxSpinSecs);

		public bool A(int numCards, int moveTogether, float speed, CountAction callBack) => PrepareAnimation(numCards, moveTogether, speed, callBack);

		public bool A(CardGroup fromGroup, int fromIndex, CardGroup toGroup, int toIndex, bool? resetRotation, bool unfilter)
			=> AddCardToAnimation(fromGroup, fromIndex, toGroup, toIndex, resetRotation, unfilter);

		public bool b(bool initBackAnimProgress) => StartPrepared(initBackAnimProgress);

		public bool IsPackInstalled() => IsDlcAvailable();

		public bool IsPackOwned() => IsDlcActivated();

		internal bool HasDlcJustBeenPurchased()
		{
			if (cardEntry == null)
			{
				return false;
			}
			else if (cardEntry(DecksPackDlcAction.HasJustBeenPurchased))
			{
				return true;
			}

			return false;
		}

		private void InitializeMenuItems()
		{
			for (int i = 0; i < 6; i++)
			{
				SuitDefinitions[i] = new SlotBlock();
			}
			// Six SlotBlocks are rebuilt, and only blocks 4 and 5 get Revision 1 and a title on
			// their first entry.
			SuitDefinitions[4].Revision = 1;
			SuitDefinitions[4].Entries[0].Title = "Use Suits";
			SuitDefinitions[5].Revision = 1;
			SuitDefinitions[5].Entries[0].Title = "None";
		}
	}
}
