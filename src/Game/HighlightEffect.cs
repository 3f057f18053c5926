/*
 * Runs four independent timed sprite effects whose state lives in the aHh struct reached through
 * GetHeartsGame(), so each method edits that shared struct by reference. A Play method stores a
 * position, zeroes that effect's progress and, when Gameplay.bpf is 0 or 1, sets its flag; Advance
 * moves active progress forward each frame and clears the flag at the end; Draw renders each
 * flagged effect from its progress. LoadSprites loads both textures, Release frees them, and Stop
 * clears all four flags.
 */
using System ;

using Microsoft.Xna.Framework ;

using Utilities ;

using App.Core ;
using App.Widgets ;

namespace Game
{
	public class HighlightEffect
	{
		DisplayProfile mMonoGame_ ;
		HeartsGame mPanel_ ;
		GameContext mPanelDocument_ ;

		Texture mImageSpell_ ;

		Texture mImageChrist_ ;

		/// <summary>
		/// Spin angle for the pulse; it starts at zero and keeps its angle from one pulse to the
		/// next.
		/// </summary>
		Vector3 mScreenCenterOffset_ ;

		public HighlightEffect( GameContext panelDocument  )
		{
			mPanelDocument_ = panelDocument ;
			mPanel_ = mPanelDocument_.B() ;
			mMonoGame_ = mPanel_.GetProgram() ;

			mImageSpell_ = new Texture( mMonoGame_ , null , false ) ;
			mImageChrist_ = new Texture( mMonoGame_ , null , false ) ;

			mScreenCenterOffset_ = new Vector3( 0.0f , 0.0f , 0.0f  ) ;
		}

		/// <summary>
		/// Stops at the first texture whose load returns false, so the second is not tried when the
		/// first fails.
		/// </summary>
		public bool LoadSprites()
		{
			if( ! mImageSpell_.A( ResourcePaths.BrokenHeartPath , true  , Texture.RenderPass.BMS ) )
			{
				return false ;
			}

			if( ! mImageChrist_.A( ResourcePaths.BlackLadyPath , true  , Texture.RenderPass.BMS ) )
			{
				return false ;
			}

			return true ;
		}

		public void Release()
		{
			mImageSpell_.E() ;
			mImageChrist_.E() ;
		}

		/// <summary>
		/// By Gameplay.bpf: 3 changes nothing; 0 sets the flag and shows popup 15; 1 sets the flag
		/// only; 2 shows the popup without starting the effect. Calling again while running
		/// restarts progress at the new position.
		/// </summary>
		public void PlayFlash(Vector3? rotOffset )
		{
			if( mPanel_.GetGameState( true  ).Gameplay.bpf == 3 )
			{
				return ;
			}

			ref var p = ref mPanel_.GetHeartsGame().aHh ;


			if( rotOffset != null)
			{
				p.bMJ = rotOffset.Value ;
			}
			else
			{
				p.bMJ = new Vector3( 0.0f , 0.0f , 0.0f ) ;
			}

			p.bMi = 0.0f ;

			if( mPanel_.GetGameState( true  ).Gameplay.bpf <= 1 )
			{
				p.bMI = true ;
			}

			if( mPanel_.GetGameState( true  ).Gameplay.bpf == 0 || mPanel_.GetGameState( true  ).Gameplay.bpf == 2 )
			{
				mPanel_.GetPopups().A( 15 ) ;
			}

			mPanel_.RecordTime() ;
		}

		/// <summary>
		/// Same steps on the timed-flash fields with popup 16, also storing the Z rotation that
		/// Draw applies with the position.
		/// </summary>
		public void PlayFlashTimed(Vector3? rotOffset , float mRotationOffset2Z_ )
		{
			if( mPanel_.GetGameState( true  ).Gameplay.bpf == 3 )
			{
				return ;
			}

			ref var p = ref mPanel_.GetHeartsGame().aHh ;

			if( rotOffset != null)
			{
				p.bMM = rotOffset.Value ;
			}
			else
			{
				p.bMM = new Vector3( 0.0f , 0.0f , 0.0f ) ;
			}

			p.bMm = mRotationOffset2Z_ ;

			p.bMl = 0.0f ;

			if( mPanel_.GetGameState( true  ).Gameplay.bpf <= 1 )
			{
				p.bML = true ;
			}

			if( mPanel_.GetGameState( true  ).Gameplay.bpf == 0 || mPanel_.GetGameState( true  ).Gameplay.bpf == 2 )
			{
				mPanel_.GetPopups().A( 16 ) ;
			}

			mPanel_.RecordTime() ;
		}

		/// <summary>
		/// Same steps on the pulse fields with popup 17.
		/// </summary>
		public void PlayPulse(Vector3? rotOffset )
		{
			if( mPanel_.GetGameState( true  ).Gameplay.bpf == 3 )
			{
				return ;
			}

			ref var p = ref mPanel_.GetHeartsGame().aHh ;

			if( rotOffset != null)
			{
				p.bMk = rotOffset.Value ;
			}
			else
			{
				p.bMk = new Vector3( 0.0f , 0.0f , 0.0f ) ;
			}

			p.bMK = 0.0f ;

			if( mPanel_.GetGameState( true  ).Gameplay.bpf <= 1 )
			{
				p.bMj = true ;
			}

			if( mPanel_.GetGameState( true  ).Gameplay.bpf == 0 || mPanel_.GetGameState( true  ).Gameplay.bpf == 2 )
			{
				mPanel_.GetPopups().A( 17 ) ;
			}

			mPanel_.RecordTime() ;
		}


		/// <summary>
		/// Same steps on the shrink fields, but bpf 0 or 2 calls d on the popups instead of a
		/// numbered popup.
		/// </summary>
		public void PlayShrink(Vector3? rotOffset )
		{
			if( mPanel_.GetGameState( true  ).Gameplay.bpf == 3 )
			{
				return ;
			}

			ref var p = ref mPanel_.GetHeartsGame().aHh ;

			if( rotOffset != null)
			{
				p.bMO = rotOffset.Value ;
			}
			else
			{
				p.bMO = new Vector3( 0.0f , 0.0f , 0.0f ) ;
			}

			p.bMn = 0.0f ;

			if( mPanel_.GetGameState( true  ).Gameplay.bpf <= 1 )
			{
				p.bMN = true ;
			}

			if( mPanel_.GetGameState( true  ).Gameplay.bpf == 0 || mPanel_.GetGameState( true  ).Gameplay.bpf == 2 )
			{
				mPanel_.GetPopups().d() ;
			}

			mPanel_.RecordTime() ;
		}

		/// <summary>
		/// Call this once per frame. DeltaSeconds scales each step, so the speed follows real time. Progress
		/// ends at 2 for the flash and at 1 for the others. For example, the flash lasts 1s (2 /
		/// 2.0), the timed flash and the pulse last about 1.33s (1 / 0.75), and the shrink lasts 5s
		/// (1 / 0.2).
		/// </summary>
		public void Advance()
		{
			// At its end an effect's progress returns to 0 and its flag clears in the same frame.
			// RecordTime runs once for each active effect on every frame, including the last.
			ref var p = ref mPanel_.GetHeartsGame().aHh ;

			if( p.bMI )
			{
				if( p.bMi < 2.0f )
				{
					p.bMi += 2.0f * mMonoGame_.DeltaSeconds ;
					if( p.bMi >= 2.0f )
					{
						p.bMi = 0.0f ;
						p.bMI = false ;
					}
				}

				mPanel_.RecordTime() ;
			}


			if( p.bML )
			{
				if( p.bMl < 1.0f )
				{
					p.bMl += 0.75f * mMonoGame_.DeltaSeconds ;
					if( p.bMl >= 1.0f )
					{
						p.bMl = 0.0f ;
						p.bML = false ;
					}
				}

				mPanel_.RecordTime() ;
			}

			if( p.bMj )
			{
				if( p.bMK < 1.0f )
				{
					p.bMK += 0.75f * mMonoGame_.DeltaSeconds ;
					if( p.bMK >= 1.0f )
					{
						p.bMK = 0.0f ;
						p.bMj = false ;
					}
				}

				mPanel_.RecordTime() ;
			}

			if( p.bMN )
			{
				if( p.bMn < 1.0f )
				{
					p.bMn += 0.2f * mMonoGame_.DeltaSeconds ;
					if( p.bMn >= 1.0f )
					{
						p.bMn = 0.0f ;
						p.bMN = false ;
					}
				}

				mPanel_.RecordTime() ;
			}
		}

		public void Draw()
		{
			ref var p = ref mPanel_.GetHeartsGame().aHh ;

			if( p.bMI )
			{
				// Example at bMi 1: prog 0.4, w 3.2, h 4.8, xoff 1.6 - 1 = 0.6, woff 0.9; at bMi 2
				// xoff is -4.8, so the cubic term pushes the two halves apart late in the effect.
				float prog = p.bMi * 0.4f ;
				float prog3 = p.bMi * p.bMi * p.bMi ;
				float w = 8.0f * prog ;

				float xoff = w / 2.0f - prog3 ;

				float h = 12.0f * prog ;
				float woff = 2.25f * prog ;

				if( w > 0.0f && h > 0.0f )
				{
					mMonoGame_.RenderState.k() ;
					mMonoGame_.RenderState.A( false  , false ) ;

					float a ;
					// Alpha rises to 0.5 at bMi 0.5, where (2 - 0.5) / 3 also gives 0.5, then
					// falls to 0 at 2; scaled by 1.5 it peaks at 0.75.
					if( p.bMi < 0.5f ){a = p.bMi ;} else{a = (2.0f - p.bMi) / 3.0f ;}

					mImageSpell_.A( 1.0f , 1.0f , 1.0f , a * 1.5f) ;


					mImageSpell_.B( -w + xoff , -h / 2.0f , w , h ) ;
					mMonoGame_.RenderState.B( p.bMJ.X - woff , p.bMJ.Y , p.bMJ.Z ) ;

					mImageSpell_.B( new Engine.TexCoords( 0.125f , 0.001f , 0.48f , 0.5f ) , false ) ;

					mImageSpell_.B( 0.0f - xoff , -h / 2.0f , w , h ) ;
					mMonoGame_.RenderState.B( p.bMJ.X + woff , p.bMJ.Y , p.bMJ.Z ) ;

					mImageSpell_.B( new Engine.TexCoords( 0.52f , 0.001f , 0.875f , 0.5f ) , false ) ;


					mMonoGame_.RenderState.p() ;
					mMonoGame_.RenderState.L() ;
				}
			}

			if( p.bML )
			{
				// Starts at 2.1 by 2.7 and grows to 9.1 by 11.7 as bMl reaches 1, while alpha
				// falls from 0.9 to 0.
				float w = ( p.bMl + 0.3f ) * 7.0f ;
				float h = ( p.bMl + 0.3f ) * 9.0f ;

				if( w > 0.0f && h > 0.0f )
				{
					mMonoGame_.RenderState.k() ;
					mMonoGame_.RenderState.A( false  , false ) ;

					float a = (1.0f - p.bMl ) ;

					mImageChrist_.A( 1.0f , 1.0f , 1.0f , a * 0.9f) ;

					mImageChrist_.B( -w / 2.0f , -h / 2.0f , w , h ) ;
					Vector3 off = new Vector3( 0.0f , 0.0f , p.bMm ) ;

					mMonoGame_.RenderState.A( p.bMM , off ) ;

					mImageChrist_.B( new Engine.TexCoords( 0.1f , 0.1f , 0.9f , 0.9f ) , false ) ;

					mMonoGame_.RenderState.p() ;
					mMonoGame_.RenderState.L() ;
				}
			}

			if( p.bMj )
			{
				float rotW = 0.0f ;
				// The pulse grows from 0 to 7 units when IsHybridPhoneOrTablet is true, else to 4.
				if( DeviceDetector.IsHybridPhoneOrTablet() )
				{
					rotW = (p.bMK ) * 7.0f ;
				}
				else
				{
					rotW = (p.bMK ) * 4.0f ;
				}

				if( rotW > 0.0f )
				{
					mMonoGame_.RenderState.k() ;
					mMonoGame_.RenderState.A( false  , false ) ;

					float a = (1.0f - p.bMK ) ;
					mImageSpell_.A( 1.0f , 1.0f , 1.0f , a * 1.5f) ;

					mImageSpell_.B( -rotW / 2.0f , -rotW / 2.0f , rotW , rotW ) ;

					// The angle gains 6 radians per second and wraps at 2π; it advances inside
					// Draw, so it turns only while a pulse is drawn and relies on one Draw per
					// frame.
					mScreenCenterOffset_.Z += 6.0f * mMonoGame_.DeltaSeconds ;

					if( mScreenCenterOffset_.Z >= 6.2831854820251465f )
					{
						mScreenCenterOffset_.Z -= 6.2831854820251465f ;
					}

					mMonoGame_.RenderState.A( p.bMk , mScreenCenterOffset_ ) ;

					mImageSpell_.B( new Engine.TexCoords( 0.01f , 0.51f , 0.49f , 0.99f ) , false ) ;

					mMonoGame_.RenderState.p() ;
					mMonoGame_.RenderState.L() ;
				}
			}

			if( p.bMN )
			{
				// Size follows sin(bMn·π): 0 at start, 30 at bMn 0.5, back to 0 at 1, with alpha
				// fixed at 0.5.
				float prog3 = (float)Math.Sin( p.bMn * 3.1415926535f ) ;


				float piecesH = 0.0f + 30.0f * prog3 ;
				{
					Vector3 off ;
					if( MathUtil.A( p.bMO.X ) > MathUtil.A( p.bMO.Y ) )
					{
						off = new Vector3( p.bMO.X - p.bMO.X *0.0f * p.bMn , p.bMO.Y , p.bMO.Z ) ;
					}
					else
					{
						off = new Vector3( p.bMO.X , p.bMO.Y - p.bMO.Y *0.0f *  p.bMn , p.bMO.Z ) ;
					}

					if( piecesH > 0.0f )
					{
						mMonoGame_.RenderState.k() ;
						mMonoGame_.RenderState.A( false  , false ) ;

						mImageSpell_.A( 1.0f , 1.0f , 1.0f , 0.5f) ;

						mImageSpell_.B( -piecesH / 2.0f , -piecesH / 2.0f , piecesH , piecesH ) ;

						mMonoGame_.RenderState.B( off ) ;

						mImageSpell_.B( new Engine.TexCoords( 0.51f , 0.51f , 0.99f , 0.99f ) , false ) ;

						mMonoGame_.RenderState.p() ;
						mMonoGame_.RenderState.L() ;
					}
				}



			}
		}

		/// <summary>
		/// Progress values are left as they are, but each Play method zeroes its progress before
		/// setting the flag again.
		/// </summary>
		public void Stop()
		{
			ref var p = ref mPanel_.GetHeartsGame().aHh ;

			p.bMI = false ;
			p.bML = false ;
			p.bMj = false ;
			p.bMN = false ;
		}
	}
}
