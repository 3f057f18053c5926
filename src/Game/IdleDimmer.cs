/*
 * Runs an idle sequence on a window after a minute without activity and undoes it when activity
 * returns. While no DimState exists, Update arms a 60-second deadline in dimAt and creates a
 * DimState once it passes. Later calls step through DimState.Stage: save button alphas and start a
 * timer, scale those alphas by the timer, enlarge the focus button, hold, and from stage 9 move
 * the focus button back to its saved bounds before Restore ends the cycle. HandleInput decides
 * what counts as activity and either cancels a pending deadline or calls Wake, which jumps to
 * stage 9.
 */
using System;
using System.Collections.Generic;

using Engine;

using App.Widgets;
using Utilities;

using Vector2 = Microsoft.Xna.Framework.Vector2;


namespace Game {
	public class IdleDimmer {
		private readonly HeartsGame game;
		private DateTime lastMoveTime;
		private Vector2 lastMousePos;
		private DateTime? dimAt;
		private DimState state;

		public IdleDimmer(HeartsGame e) {
			this.game = e;
		}

		public bool IsDimming() {
			if (this.state == null) {
				return false;
			}
			return true;
		}

		public bool IsAwakeOrWaking() {
			if (this.state == null) {
				return true;
			}
			// Stages 9 and above form the waking sequence, so a wake already under way counts as
			// waking.
			if (this.state.Stage >= 9) {
				return true;
			}
			return false;
		}

		public void Update(Window window, Button focus, Button except) {
			if (window == null || focus == null) {
				return;
			}
			if (state != null) {
				// Stage 0 saves the alpha of each button that passes n() other than the excluded
				// one, records the focus bounds, and resets the mouse baseline that HandleInput
				// measures from.
				if (state.Stage == 0) {
					state.SavedAlphas = new Dictionary<Button, float>();
					foreach (Button i in window.Bm().xu) {
						if (i.n() && i != except) {
							state.SavedAlphas.Add(i, i.Bg());
						}
					}
					state.OriginalBounds = focus.x();
					lastMousePos = game.program.ScreenMetrics.e();
					lastMoveTime = DateTime.Now;
					state.Timer = new TimeUtil.Timer2(game.program) { BHl=0.1f, BHp=false, BHM=0.5f, BHP=false };
					((DisplayProfile)game.program).i();
					state.Stage += 1;
				} else {
					if (state.Stage == 1) {
						float j = 1 - state.Timer.BHQ;
						foreach (KeyValuePair<Button, float> l in state.SavedAlphas) {
							l.Key?.n(j * l.Value);
						}
						if (state.Timer.B()) {
							state.Stage += 1;
						}
					} else {
						if (state.Stage == 2) {
							state.Progress = 0;
							state.Stage += 1;
						} else {
							if (state.Stage == 3) {
								// Width moves from the saved width toward 60% of the screen width,
								// and height keeps the saved aspect: saved bounds of 100 by 50
								// with a target of 600 end at 600 by 300.
								float m = game.program.ScreenMetrics.a().W * 0.6f;
								Dimension n = focus.x();
								var o = TimeUtil.B(ref state.Progress, game.program.DeltaSeconds * 0.05f, out var p);
								if (p) {
									o = 1;
								}
								n.W = state.OriginalBounds.W * (1 - o) + m * o;
								n.H = n.W * state.OriginalBounds.H / state.OriginalBounds.W;
								n.CenterX = state.OriginalBounds.CenterX;
								n.Y = state.OriginalBounds.Y;
								focus.a(in n);
								if (p) {
									// Holds for an hour unless Wake moves the stage to 9 first.
									state.HoldUntil = DateTime.Now.AddSeconds(3600);
									state.Stage += 1;
								}
							} else if (state.Stage == 4) {
								if (DateTime.Now >= state.HoldUntil) {
									state.Stage += 1;
								}
							} else {
								if (state.Stage == 5) {
									// Stage 5 jumps to 9, the start of the waking sequence shared
									// with Wake.
									state.Stage = 9;
								} else if (state.Stage == 9) {
									((DisplayProfile)game.program).I();
									state.Timer.A();
									state.Progress = 0;
									state.StartBounds = focus.x();
									state.Stage += 1;
								} else if (state.Stage == 10) {
									float r = 1 - state.Timer.BHQ;
									foreach (KeyValuePair<Button, float> s in state.SavedAlphas) {
										s.Key?.n(r * s.Value);
									}
									if (state.Progress < 1) {
										// Progress rises by DeltaSeconds times BHM, which was set
										// to 0.5 when the timer was created, so moving from
										// StartBounds back to OriginalBounds takes about two
										// seconds.
										state.Progress += game.program.DeltaSeconds * state.Timer.BHM;
										if (state.Progress > 1) {
											state.Progress = 1;
										}
										Dimension t = MathUtil.A(in state.StartBounds, in state.OriginalBounds, state.Progress);
										focus.a(in t);
									}
									if (state.Timer.B() && state.Progress >= 1) {
										this.Restore(focus);
									}
								}
							}
						}
					}
				}
			} else {
				if (!dimAt.HasValue) {
					// The first call arms the deadline; the DimState is created on the first call
					// after the deadline passes, and its stage work starts on the call after that.
					dimAt = DateTime.Now.AddSeconds(60);
				} else {
					if (DateTime.Now >= dimAt) {
						state = new DimState();
						dimAt = null;
					}
				}
			}
		}

		public void Draw(InputEvent e, Button f) {
		}

		public bool HandleInput(in InputEvents.InputEvent e, Button focus) {
			bool s = false;
			if (e.Kind == InputEvents.InputKind.MouseMove) {
				Vector2 t = game.program.ScreenMetrics.e();
				// A move counts only if the pointer travels more than 100 from a baseline less
				// than two seconds old; an older baseline is replaced instead.
				if (DateTime.Now > lastMoveTime.AddSeconds(2)) {
					lastMousePos = t;
					lastMoveTime = DateTime.Now;
				} else {
					if (MathUtil.A(in t, in lastMousePos) > 100) {
						s = true;
					}
				}
			} else if (e.Kind == InputEvents.InputKind.BJV || e.Kind == InputEvents.InputKind.BJv) {
				if (((int)e.Key >= 65 && (int)e.Key <= 90) || e.Key == KeyCode.nM || e.Key == KeyCode.mJ || e.Key == KeyCode.MU) {
					s = true;
				}
			} else
				s = true;

			if (s) {
				if (this.IsDimming()) {
					if (!this.IsAwakeOrWaking()) {
						this.Wake(focus);
					}
				} else {
					dimAt = null;
				}
			}

			// Activity while dimming wakes the window unless waking is already under way;
			// otherwise it clears dimAt so Update rearms the full 60 seconds. The method always
			// returns false.
			return false;
		}

		public void Wake(Button e) {
			if (state == null) {
				this.Restore(e);
			} else if (state.Stage == 0) {
				state = null;
				dimAt = null;
			} else {
				state.Stage = 9;
			}
		}

		public void Restore(Button e) {
			if (this.state != null) {
				if (this.state.SavedAlphas != null) {
					foreach (KeyValuePair<Button, float> g in state.SavedAlphas) {
						g.Key?.n(g.Value);
					}
				}
				// Puts back the saved alphas and OriginalBounds, calls the profile's I() and
				// clears the state; dimAt is cleared even when there is no state.
				e?.a(in state.OriginalBounds);
				((DisplayProfile)this.game.program).I();
				this.state = null;
			}
			this.dimAt = null;
		}


		private class DimState {
			public sbyte Stage;
			public TimeUtil.Timer2 Timer;
			public DateTime HoldUntil;
			public Dictionary<Button, float> SavedAlphas;
			public Dimension OriginalBounds;
			public Dimension StartBounds;
			public float Progress;
		}
	}
}
