using System;
using System.Collections.Generic;
using System.Reflection;
using App.Core;
using Engine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Newtonsoft.Json;
using Utilities;

#pragma warning disable IDE0079, IDE1006
namespace App.Widgets
{
    /// <summary>
    /// One instance owns its textures, sets and draw area; the only state shared between instances
    /// is the static path resolver. Sets enter d_sets only through AddSet and LoadFromFile, which
    /// both stamp them with d_type_check_is_set, and create_animation and RemoveTexture keep each
    /// stage's TextureIndex at -1 or at a valid index into d_textures.
    /// </summary>
    public class PictureSetManager
    {
        /// <summary>
        /// Number of wall-clock seconds auto_check waits after scheduling itself before it compares
        /// texture file write times again.
        /// </summary>
        private const double d_reload_check_delay = 2.0;  // seconds

        /// <summary>
        /// Supplies the clock (Time), the step per frame (FrameTime), the screen (default area,
        /// scale, size) and the graphics device used for viewports, blend modes and drawing; it is
        /// also handed to every new Texture. It must be non-null when the constructor runs, since
        /// Reset reads its Screen.
        /// </summary>
        private DisplayProfile d_profile;
        /// <summary>
        /// Base directory used for textures whose Directory is empty, both when AddTexture checks
        /// that the file exists and when get_full_path builds the load path. SaveToFile,
        /// LoadFromFile and SetBasePath set it; Reset keeps it and only ReleaseAll clears it.
        /// </summary>
        private string d_curr_path;
        /// <summary>
        /// True after a full CreateGraphics(-1) and false after a full ReleaseGraphics(-1) or
        /// Reset. AddTexture and the Remove methods read it to decide whether to rebuild graphics
        /// after editing the lists.
        /// </summary>
        private bool d_graph_created;
        /// <summary>
        /// When true, AdvanceAnimation ends with auto_check, which reloads any texture whose file
        /// on disk has a newer write time than the baseline SetAutoReload recorded.
        /// </summary>
        private bool d_auto_checks;
        /// <summary>
        /// Wall-clock time at which auto_check next compares file times; null means no check is
        /// scheduled, and the next auto_check call schedules one d_reload_check_delay seconds
        /// ahead.
        /// </summary>
        public DateTime? ReloadCheckTime;

        /// <summary>
        /// The drawing area.
        /// </summary>
        private Engine.Dimension d_dim;

        /// <summary>
        /// Colour multiplier used only when drawing.
        /// </summary>
        private float? d_colour_multiply;

        /// <summary>
        /// Colour offset subtracted when drawing.
        /// </summary>
        private float? d_tint_fade;

        /// <summary>
        /// Value a PictureSet's Check must hold for IsValidSet to accept it; AddSet and
        /// LoadFromFile assign it, so a PictureSet constructed directly keeps Check 0 and fails
        /// every set check.
        /// </summary>
        private const sbyte d_type_check_is_set = 101;  // type_check values.
        /// <summary>
        /// Value a PictureStage's Check must hold for IsValidStage to accept it; AddStage and
        /// create_animation assign it after building the stage.
        /// </summary>
        private const sbyte d_type_check_is_stage = 102;  // type_check values.

        /// <summary>
        /// Interface to get full path from url(s).
        /// </summary>
        private static PathResolver d_get_full_path;

        /// <summary>
        /// List of textures/graphics used for pictures.
        /// </summary>
        private List<PictureTexture> d_textures = new List<PictureTexture>();

        /// <summary>
        /// List of picture sets that have been created.
        /// </summary>
        /// Each set has a list of picture stages.
        private List<PictureSet> d_sets = new List<PictureSet>();

        /// <summary>
        /// Constructor.
        /// </summary>
        public PictureSetManager(
            DisplayProfile profile)
        {
            // The profile has to be stored before Reset runs, because Reset reads d_profile.Screen
            // to set the default draw area.
            d_profile = profile;
            // Reset starts the manager with empty lists, graphics marked as not created, no reload
            // check scheduled and the screen's default draw area.
            this.Reset();
        }

        public static void SetPathResolver(
            PathResolver resolver)
        {
            // Static, so one resolver serves every PictureSetManager; with it left null,
            // get_full_path joins directory and file name with a slash itself.
            d_get_full_path = resolver;
        }

        public static bool HasPathResolver()
        {
            return d_get_full_path != null;
        }

        /// <summary>
        /// Reset class data.
        /// </summary>
        public void Reset()
        {
            // ClearAll empties the texture and set lists without destroying any loaded Picture, so
            // LoadFromFile calls ReleaseGraphics before Reset to destroy the textures while the
            // list still refers to them.
            this.ClearAll();

            d_graph_created = false;
            // Dropping the scheduled time makes the next auto_check start a fresh delay instead of
            // firing at a time set before the reset.
            ReloadCheckTime = null;

            // The draw area goes back to the screen default; the base path and the auto-reload
            // flag set earlier are kept.
            this.SetDrawArea(d_profile.Screen.GetDefaultArea());
        }

        /// <summary>
        /// Get the drawing area.
        /// </summary>
        /// <returns></returns>
        public Engine.Dimension GetDrawArea()
        {
            return d_dim;
        }

        public bool IsCreated()
        {
            return d_graph_created;
        }

        // Basic checks.

        public bool IsValidSet(
            PictureSet set,
            bool any_size = false)
        {
            // A null set is logged and rejected before any of its fields are read.
            if (set == null)
            {
                Log2.LogNoteD(null);
                return false;
            }
            // Catches sets not stamped by AddSet or LoadFromFile, such as a PictureSet made with
            // new, whose Check is still 0.
            if (set.Check != d_type_check_is_set)
            {
                Log2.LogStep("Check value is " + set.Check.ToString() + ".");
                return false;
            }
            // With any_size true an empty set passes, which AddStage relies on to give a new set
            // its first stage; with false a set needs at least one stage, so ClearStages on an
            // already empty set returns early.
            if (!any_size && set.Stages2.Count < 1)
            {
                Log2.LogStep("No stages [" + set.Stages2.Count.ToString() + "].");
                return false;
            }
            return true;
        }

        public bool AddStage(
            PictureSet set)
        {
            if (!this.IsValidSet(
                    set,
                    true))
            {
                return false;
            }

            // Only the check value and "no texture" are set here; every other setting keeps its
            // default of zero or false and the runtime state is not initialised, which is why
            // ResetLastStage fills in defaults and calls UpdateStageState after calling this.
            PictureStage new1 = new PictureStage()
            {
                Check = d_type_check_is_stage,
                TextureIndex = -1
            };

            // The stage is appended at the end, so callers that want to edit it read Stages2[Count
            // - 1], as ResetLastStage does.
            set.Stages2.Add(
                new1);

            return true;
        }

        // Picture set functions.

        // A picture set contains a list of pictures shown one after the other.

        public bool IsValidStage(
            PictureSet set,
            PictureStage stage)
        {
            // The set must be valid and hold at least one stage; the test does not look for the
            // stage inside the set, so any stamped stage passes with any valid set.
            if (!this.IsValidSet(
                    set,
                    false))
            {
                return false;
            }

            if (stage == null)
            {
                Log2.LogNoteD(null);
                return false;
            }
            if (stage.Check != d_type_check_is_stage)
            {
                Log2.LogStep("Check value is " + stage.Check.ToString() + ".");
                return false;
            }

            return true;
        }

        public void ClearSetStages(
            int set_num)
        {
            // Rejects an index outside d_sets before the list is read; for example set_num 3 with
            // three sets logs and returns.
            if (set_num < 0 ||
                set_num >= d_sets.Count)
            {
                Log2.LogStep("Bad setNum " + set_num.ToString() + ".");
                return;
            }

            // An empty set fails this test, which is harmless here because there is nothing to
            // clear.
            if (!this.IsValidSet(
                    d_sets[set_num],
                    false))
            {
                return;
            }

            // Only the stage list is emptied; the set stays in d_sets with its name and playback.
            d_sets[set_num].Stages2.Clear();
        }

        public void ClearStages(
            PictureSet set)
        {
            if (!this.IsValidSet(
                    set,
                    false))
            {
                return;
            }

            // Clears the list in place, so any other holder of this PictureSet sees it empty as
            // well.
            set.Stages2.Clear();
        }

        /// <summary>
        /// Reset (empty) main textures/sets.
        /// </summary>
        public void ClearAll()
        {
            // Texture entries are dropped without destroying their Picture objects; ReleaseAll and
            // LoadFromFile call ReleaseGraphics first for that reason.
            d_textures.Clear();

            if (d_sets.Count > 0)
            {
                // Each set's stage list is emptied before the sets are dropped, so a caller still
                // holding one of these PictureSet objects sees no stages afterwards.
                for (int i = 0; i < d_sets.Count; i++)
                {
                    this.ClearStages(
                        d_sets[i]);
                }
            }
            d_sets.Clear();
        }

        public void SetBasePath(
            string path)
        {
            // Storing null here makes AddTexture and the resolver-less branch of get_full_path
            // fall back to the bare file name.
            d_curr_path = path;
        }

        /// <summary>
        /// Save the textures and picture sets to
        /// disk in the file at filename.
        /// </summary>
        /// The path_app is prepended to the filename.
        ///
        /// Return true if the file is saved, else false.
        public bool SaveToFile(
            string path_app,
            string filename,
            bool add_ext)
        {
            // A missing file name stops the save before any path is built or any state changes.
            if (filename == null ||
                StringUtil.IsEmpty(filename))
            {
                Log2.LogStep("No filename");
                return false;
            }

            // A given application path also becomes the base path, so later AddTexture and texture
            // loads resolve relative to it.
            if (path_app != null)
            {
                this.SetBasePath(path_app);
            }
            string file_path;
            // Joins with a forward slash; for example path_app "data" and filename "scene" give
            // "data/scene", and with add_ext true "data/scene.ttx".
            if (path_app != null &&
                filename != null)
            {
                file_path = path_app + "/" + filename;
            }
            else
            {
                file_path = filename;
            }
            if (add_ext)
            {
                file_path += ".ttx";
            }

            // The file object mirrors the in-memory lists field by field; SaveToFile never fills
            // its Layers, so layers read by LoadFromFile are saved back as ordinary sets.
            FileData data = new FileData();

            // Draw area.

            data.DrawArea = new float[]
            {
                d_dim.X,
                d_dim.Y,
                d_dim.W,
                d_dim.H
            };

            // Save textures.

            data.Textures = new FileDataTexture[d_textures.Count];
            // Each texture's Number is its list index, which is what stage TexNum values refer to;
            // LoadFromFile ignores Number and relies on array order instead.
            for (int i = 0; i < d_textures.Count; i++)
            {
                PictureTexture texture = d_textures[i];
                data.Textures[i] = new FileDataTexture()
                {
                    Number = i,
                    Path = texture.Directory,
                    Filename = texture.FileName
                };
            }

            // Save picture sets.

            data.Sets = new FilePictureSet[d_sets.Count];
            // Sets are written in list order, keeping their positions, so set numbers used by
            // callers stay the same after a save and reload of non-empty sets.
            for (int j = 0; j < d_sets.Count; j++)
            {
                PictureSet set = d_sets[j];

                // Only the name is stored per set; playback position and runtime stage state are
                // not saved and start fresh on load.
                data.Sets[j] = new FilePictureSet()
                {
                    Name = set.Name2
                };

                // Stages.

                data.Sets[j].Stages = new FilePictureSetStage[set.Stages2.Count];
                // Stages are written in order, so the first stage, which locked stages copy from,
                // stays first after reloading.
                for (int p = 0; p < set.Stages2.Count; p++)
                {
                    PictureStage stg = set.Stages2[p];
                    // Locks is packed as transition, rotation, alpha, texture coordinates at
                    // indices 0 to 3, which create_animation reads back in the same order, while
                    // the colour lock is stored on its own in LockCol; reordering either side
                    // changes what existing files mean.
                    data.Sets[j].Stages[p] = new FilePictureSetStage()
                    {
                        Number = p,
                        TexNum = stg.TextureIndex,
                        Locks = new sbyte[]
                        {
                            BoolFormatter.ToSByte(stg.LockTransition),
                            BoolFormatter.ToSByte(stg.LockRotation),
                            BoolFormatter.ToSByte(stg.LockAlpha),
                            BoolFormatter.ToSByte(stg.LockTexCoords)
                        },
                        LockCol = BoolFormatter.ToSByte(stg.LockColour),
                        MainArea = this.dimToFloats(
                            stg.Transition.MainArea2),
                        TransType = (sbyte)stg.Transition.Kind,
                        TransSpeeds = new float[]
                        {
                            stg.Transition.SpeedX,
                            stg.Transition.SpeedY
                        },
                        TransEndArea = this.dimToFloats(
                            stg.Transition.EndArea),
                        TransRandomArea = this.dimToFloats(
                            stg.Transition.RandomArea),
                        RotFlags = new sbyte[]
                        {
                            BoolFormatter.ToSByte(stg.Rotation.Enabled),
                            stg.Rotation.Mode
                        },
                        RotValues = new float[]
                        {
                            stg.Rotation.StartAngle,
                            stg.Rotation.EndAngle,
                            stg.Rotation.RotationSpeed,
                            stg.Rotation.SpeedMultiplier
                        },
                        Show = BoolFormatter.ToSByte(stg.Alpha.Show2),
                        AlphaLevel = stg.Alpha.Level,
                        AlphaBlendType = stg.Alpha.BlendType,

                        AlphaTimes = new float[]
                        {
                            stg.Alpha.FirstTime,
                            stg.Alpha.SecondTime,
                            stg.Alpha.ThirdTime,
                            stg.Alpha.FourthTime
                        },

                        AlphaThrobOn = BoolFormatter.ToSByte(stg.Alpha.ThrobOn),
                        AlphaThrobMinLevel = stg.Alpha.ThrobMinLevel,
                        AlphaThrobSpeed = stg.Alpha.ThrobSpeed,
                        AlphaThrobMult = stg.Alpha.ThrobMultiplier,

                        NumCols = stg.Colour.ColourCount,

                        Col1 = new float[]
                        {
                            stg.Colour.Colour1.R,
                            stg.Colour.Colour1.G,
                            stg.Colour.Colour1.B,
                            stg.Colour.Colour1.A
                        },
                        Col2 = new float[]
                        {
                            stg.Colour.Colour2.R,
                            stg.Colour.Colour2.G,
                            stg.Colour.Colour2.B,
                            stg.Colour.Colour2.A
                        },
                        Col3 = new float[]
                        {
                            stg.Colour.Colour3.R,
                            stg.Colour.Colour3.G,
                            stg.Colour.Colour3.B,
                            stg.Colour.Colour3.A
                        },

                        ColTransSpeed = stg.Colour.TransSpeed,
                        ColTransType = stg.Colour.TransType2,

                        TCDefault = BoolFormatter.ToSByte(stg.TexCoords.UseDefault),
                        TCTC = new float[]
                        {
                            stg.TexCoords.TileCoords.TU1,
                            stg.TexCoords.TileCoords.TV1,
                            stg.TexCoords.TileCoords.TU2,
                            stg.TexCoords.TileCoords.TV2
                        },
                        TCManualTile = this.vector2ToFloats(
                            stg.TexCoords.ManualTile),
                        TCTileType = new float[]
                        {
                            stg.TexCoords.TileCountX,
                            stg.TexCoords.TileCountY
                        },
                        TCMove = BoolFormatter.ToSByte(stg.TexCoords.Move),
                        TCSpeed = this.vector2ToFloats(
                            stg.TexCoords.TileSpeed)
                    };
                }
            }

            // The result is whatever FileStore.Save reports; nothing in this object changes when
            // the save fails.
            if (!FileStore.Save<FileData>(
                    file_path,
                    data))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Load the pictures etc. into graphics
        /// from disk as specified in file at filename.
        /// </summary>
        /// The path_app is prepended to the filename.
        ///
        /// Return true if the animation is
        /// created, else false.
        public bool LoadFromFile(
            string path_app,
            string filename,
            bool add_ext,
            bool restart)
        {
            // Clear graphics etc. first.

            this.ReleaseGraphics(-1);
            // Graphics are released before Reset clears the texture list, so a failed load still
            // leaves an empty manager with nothing loaded.
            this.Reset();

            // Failing here after Reset means a bad call still discards the previous contents.
            if (StringUtil.IsEmpty(filename))
            {
                Log2.LogStep("No filename");
                return false;
            }

            // A non-null application path becomes the base path before any texture from the file
            // is resolved.
            if (path_app != null)
            {
                this.SetBasePath(path_app);
            }
            string file_path;
            if (path_app != null &&
                filename != null)
            {
                file_path = path_app + "/" + filename;
            }
            else
            {
                file_path = filename;
            }
            if (add_ext)
            {
                file_path += ".ttx";
            }

            // A missing file leaves the manager empty and returns false.
            if (!FileStore.Exists(
                    file_path,
                    true))
            {
                this.ClearAll();
                return false;
            }

            // The screen's default area stays in force if reading the file's draw area throws
            // inside the try block below.
            this.d_dim = d_profile.Screen.GetDefaultArea();

            FileData data = FileStore.Load<FileData>(
                                        file_path,
                                        true);

            // A file that FileStore cannot turn into FileData is treated like a missing one:
            // everything is cleared and false is returned.
            if (data == null)
            {
                this.ClearAll();
                return false;
            }

            // Any exception while building the lists, such as a missing DrawArea or a missing
            // stage array that create_animation indexes without a null test, is logged, clears all
            // textures and sets, and makes the load return false.
            try
            {
                // Draw area.

                this.d_dim = new Engine.Dimension(
                    data.DrawArea[0],
                    data.DrawArea[1],
                    data.DrawArea[2],
                    data.DrawArea[3]);

                // Textures.

                if (data.Textures != null)
                {
                    // Textures are added before any set because create_animation compares each
                    // stage's TexNum with d_textures.Count and resets out-of-range numbers to -1.
                    foreach (FileDataTexture tex in data.Textures)
                    {
                        PictureTexture new1 = new PictureTexture()
                        {
                            Directory = tex.Path,
                            FileName = tex.Filename
                        };
                        d_textures.Add(new1);
                    }
                }

                // Sets.

                if (data.Sets != null)
                {
                    // A null Stages array on a set makes the inner foreach throw, which the catch
                    // below turns into a cleared, failed load.
                    foreach (FilePictureSet set in data.Sets)
                    {
                        // A new PictureSet starts with default playback: stage 0, change time 0
                        // and timing column 0.
                        PictureSet set2 = new PictureSet()
                        {
                            Name2 = set.Name
                        };

                        // The default name counts sets kept so far; for example, if two sets were
                        // added before this unnamed one, it becomes "Set 2".
                        if (StringUtil.IsEmpty(set2.Name2))
                        {
                            set2.Name2 = "Set " + this.d_sets.Count.ToString();
                        }

                        // PictureSet's field initialiser always creates Stages2, so this branch
                        // runs and replaces it with a fresh list before stages are read.
                        if (set2.Stages2 != null)
                        {
                            set2.Stages2 = new List<PictureStage>();

                            // Add stages.

                            foreach (FilePictureSetStage anim in set.Stages)
                            {
                                // create_animation either returns a complete stage or throws, so
                                // each file stage becomes one PictureStage in file order.
                                PictureStage stage1 = this.create_animation(
                                    anim);
                                if (stage1 != null)
                                {
                                    set2.Stages2.Add(
                                        stage1);
                                }
                            }
                        }

                        // Sets that end up with no stages are dropped and never stamped, so later
                        // sets and default names shift down by one for each dropped set.
                        if (set2.Stages2 != null &&
                            set2.Stages2.Count > 0)
                        {
                            set2.Check = d_type_check_is_set;
                            this.d_sets.Add(set2);
                        }
                    }
                }

                // Layers.

                if (data.Layers != null)
                {
                    // Each layer entry becomes its own one-stage set appended after the file's
                    // sets, named from the entry's Name or "Layer N" where N is the number of sets
                    // already kept.
                    foreach (FilePictureSetStage anim in data.Layers)
                    {
                        PictureSet set3 = new PictureSet();

                        set3.Name2 = anim.Name;

                        if (StringUtil.IsEmpty(set3.Name2))
                        {
                            set3.Name2 = "Layer " + this.d_sets.Count.ToString();
                        }

                        PictureStage stage2 = this.create_animation(
                            anim);
                        if (stage2 != null)
                        {
                            set3.Stages2.Add(
                                stage2);

                            set3.Check = d_type_check_is_set;

                            this.d_sets.Add(set3);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The exception is logged before the partly built lists are cleared.
                Log2.LogException(e, null);
                this.ClearAll();
                return false;
            }

            // Create drawing data.

            this.AdvanceAnimation(
                1.0f,
                false);

            // The AdvanceAnimation pass above, with view_reset false, computes first runtime
            // values for every set; restart then runs another pass with view_reset true, which
            // picks a random stage and random positions in each animation.
            if (restart)
            {
                this.Restart();
            }

            // True means the lists were built; it says nothing about graphics, which still need
            // CreateGraphics.
            return true;
        }

        /// <summary>
        /// Builds one PictureStage from a file stage; Locks, AlphaTimes, the three colour arrays
        /// and TCTileType have fallbacks when missing, while MainArea, TransSpeeds, TransEndArea,
        /// TransRandomArea, RotFlags, RotValues, TCTC, TCManualTile and TCSpeed are indexed
        /// directly and throw when null or too short, which LoadFromFile's catch turns into a
        /// cleared load.
        /// </summary>
        private PictureStage create_animation(
            FilePictureSetStage anim)
        {
            // Each settings block is built whole here, so the stage never holds a mix of file
            // values and earlier defaults.
            PictureStage animation = new PictureStage()
            {
                TextureIndex = anim.TexNum,
                LockTransition = anim.Locks != null ? ByteFlagConverter.ToBool(anim.Locks[0]) : false,
                LockRotation = anim.Locks != null ? ByteFlagConverter.ToBool(anim.Locks[1]) : false,
                LockAlpha = anim.Locks != null ? ByteFlagConverter.ToBool(anim.Locks[2]) : false,
                LockTexCoords = anim.Locks != null ? ByteFlagConverter.ToBool(anim.Locks[3]) : false,
                LockColour = ByteFlagConverter.ToBool(anim.LockCol),

                Transition = new TransitionSettings()
                {
                    MainArea2 = this.floatsToDim(anim.MainArea),
                    Kind = (TransitionKind)anim.TransType,
                    SpeedX = anim.TransSpeeds[0],
                    SpeedY = anim.TransSpeeds[1],
                    EndArea = this.floatsToDim(anim.TransEndArea),
                    RandomArea = this.floatsToDim(anim.TransRandomArea)
                },

                Rotation = new RotationSettings()
                {
                    Enabled = ByteFlagConverter.ToBool(anim.RotFlags[0]),
                    Mode = anim.RotFlags[1],
                    StartAngle = anim.RotValues[0],
                    EndAngle = anim.RotValues[1],
                    RotationSpeed = anim.RotValues[2],
                    SpeedMultiplier = anim.RotValues[3]
                },

                Alpha = new AlphaSettings()
                {
                    Show2 = ByteFlagConverter.ToBool(anim.Show),
                    Level = anim.AlphaLevel,
                    BlendType = anim.AlphaBlendType,

                    FirstTime = anim.AlphaTimes != null ? anim.AlphaTimes[0] : 0.0f,
                    SecondTime = anim.AlphaTimes != null ? anim.AlphaTimes[1] : 0.0f,
                    ThirdTime = anim.AlphaTimes != null ? anim.AlphaTimes[2] : 0.0f,
                    FourthTime = anim.AlphaTimes != null ? anim.AlphaTimes[3] : 0.0f,

                    ThrobOn = ByteFlagConverter.ToBool(anim.AlphaThrobOn),
                    ThrobMinLevel = anim.AlphaThrobMinLevel,
                    ThrobSpeed = anim.AlphaThrobSpeed,
                    ThrobMultiplier = anim.AlphaThrobMult
                },

                Colour = new ColourSettings()
                {
                    ColourCount = anim.NumCols,

                    Colour1 = (anim.Col1 != null && anim.Col1.Length == 4) ?
                            new Engine.ColourRGBA(
                                anim.Col1[0],
                                anim.Col1[1],
                                anim.Col1[2],
                                anim.Col1[3])
                            : (Engine.ColourRGBA)Engine.Colour.White,
                    Colour2 = (anim.Col2 != null && anim.Col2.Length == 4) ?
                            new Engine.ColourRGBA(
                                anim.Col2[0],
                                anim.Col2[1],
                                anim.Col2[2],
                                anim.Col2[3])
                            : (Engine.ColourRGBA)Engine.Colour.White,
                    Colour3 = (anim.Col3 != null && anim.Col3.Length == 4) ?
                            new Engine.ColourRGBA(
                                anim.Col3[0],
                                anim.Col3[1],
                                anim.Col3[2],
                                anim.Col3[3])
                            : (Engine.ColourRGBA)Engine.Colour.White,

                    TransSpeed = anim.ColTransSpeed,
                    TransType2 = anim.ColTransType
                },

                TexCoords = new TexCoordSettings()
                {
                    FullCoords = new Engine.TexCoords(0.0f, 0.0f, 1.0f, 1.0f),

                    UseDefault = ByteFlagConverter.ToBool(anim.TCDefault),
                    TileCoords = new Engine.TexCoords(
                        anim.TCTC[0],
                        anim.TCTC[1],
                        anim.TCTC[2],
                        anim.TCTC[3]),
                    ManualTile = this.floats2Vector2(
                        anim.TCManualTile),
                    TileCountX = (anim.TCTileType != null && anim.TCTileType.Length >= 2) ?
                                       (sbyte)anim.TCTileType[0]
                                       : (sbyte)0,
                    TileCountY = (anim.TCTileType != null && anim.TCTileType.Length >= 2) ?
                                       (sbyte)anim.TCTileType[1]
                                       : (sbyte)0,
                    Move = ByteFlagConverter.ToBool(anim.TCMove),
                    TileSpeed = this.floats2Vector2(
                        anim.TCSpeed)
                },

                State = new StageState()
                {
                }
            };

            // Checks.

            if (animation.TextureIndex < -1 ||
                animation.TextureIndex >= this.d_textures.Count)
            {
                // A stored texture number outside -1 to Count - 1 becomes -1, so drawSet skips the
                // stage instead of indexing past the list; for example TexNum 5 with three
                // textures gives -1.
                animation.TextureIndex = -1;
            }

            // Runtime state is built from the settings just read, before the stage is stamped and
            // returned.
            this.UpdateStageState(
                animation);

            // The check value is set last, once the stage is fully built.
            animation.Check = d_type_check_is_stage;

            return animation;
        }

        private float[] dimToFloats(
                in Engine.Dimension d)
        {
            // Packs X, Y, W, H in that order, the same order floatsToDim reads back.
            return new float[] { d.X, d.Y, d.W, d.H };
        }

        private float[] vector2ToFloats(
                in Vector2 v)
        {
            // Packs X then Y, the order floats2Vector2 reads back.
            return new float[] { v.X, v.Y };
        }

        private Engine.Dimension floatsToDim(
            float[] values)
        {
            // Needs at least four values; a null or shorter array throws.
            return new Engine.Dimension(
                values[0],
                values[1],
                values[2],
                values[3]);
        }

        private Microsoft.Xna.Framework.Vector2 floats2Vector2(
            float[] values)
        {
            // Needs at least two values; a null or shorter array throws.
            return new Microsoft.Xna.Framework.Vector2(
                values[0],
                values[1]);
        }

        /// <summary>
        /// This class has a list of sets.
        /// Add a new set to the list.
        /// </summary>
        /// <returns></returns>
        public bool AddSet(
            string set_name)
        {
            // A new set starts with an empty stage list and default playback, which set_reset
            // below overwrites.
            PictureSet new_set = new PictureSet();

            // Names are not checked for uniqueness, so two sets can share a name.
            if (set_name != null &&
                StringUtil.IsNotEmpty(set_name))
            {
                new_set.Name2 = set_name;
            }
            else
            {
                // The default name uses the current count; with three sets already present the new
                // one is "Set 3".
                new_set.Name2 = "Set " + d_sets.Count.ToString();
            }

            // Stamped before ResetLastStage, which rejects sets whose Check does not match.
            new_set.Check = d_type_check_is_set;

            // Playback starts at stage 0 with the change time set to the profile's current time,
            // so its first stage runs its full cycle from now.
            this.set_reset(
                 new_set.Playback);

            d_sets.Add(
                    new_set);

            // On success the new set holds exactly one stage with default settings; the return
            // value is false only if that stage could not be added.
            return this.ResetLastStage(
                d_sets[d_sets.Count - 1]);
        }

        /// <summary>
        /// This class has a list of picture sets.
        /// Restart the playback of a set.
        /// </summary>
        public void ResetSetPlayback(
                int set_num)
        {
            // An out-of-range index is logged and nothing changes.
            if (set_num < 0 ||
                set_num >= d_sets.Count)
            {
                Log2.LogStep("Invalid set num " + set_num.ToString() + ".");
                return;
            }

            this.set_reset(
                    d_sets[set_num].Playback);
        }

        /// <summary>
        /// Puts a set back at its first stage and first timing column and restarts its stage timer.
        /// </summary>
        private void set_reset(
                SetPlayback playback)
        {
            // The stage index goes back to 0 without touching any stage's runtime state, so
            // animation values continue from where they were.
            playback.StageIndex = 0;
            playback.CycleIndex = 0;

            // Stage changes are measured from LastChangeTime in the same units as d_profile.Time,
            // so this makes the current stage's cycle start now.
            playback.LastChangeTime = d_profile.Time;
        }

        /// <summary>
        /// Add a stage to the set and give it the default values.
        /// </summary>
        public bool ResetLastStage(
                PictureSet set)
        {
            // Checks only for null and the check value, so an empty set passes, unlike IsValidSet
            // with any_size false.
            if (set == null ||
                set.Check != d_type_check_is_set)
            {
                Log2.LogNoteH(null);
                return false;
            }

            // AddStage appends a new stage, so each call grows the set by one and the defaults
            // below apply to that new last stage.
            if (!this.AddStage(
                    set))
            {
                return false;
            }

            // The stage just appended by AddStage is the last one in the list.
            PictureStage anim = set.Stages2[set.Stages2.Count - 1];

            anim.TextureIndex = -1;
            // Area 0,0,1,1 is mapped by drawSet to -1,-1,2,2, which covers the whole viewport.
            anim.Transition.MainArea2 = new Engine.Dimension(0.0f, 0.0f, 1.0f, 1.0f);
            anim.TexCoords.FullCoords = new Engine.TexCoords(0.0f, 0.0f, 1.0f, 1.0f);

            anim.Rotation.Enabled = false;
            anim.Rotation.Mode = 0;
            anim.Rotation.StartAngle = 0.0f;
            anim.Rotation.EndAngle = 0.0f;
            anim.Rotation.RotationSpeed = 0.0f;
            // A multiplier of 1 leaves RotationSpeed as the actual rate.
            anim.Rotation.SpeedMultiplier = 1.0f;

            anim.Alpha.Show2 = true;
            anim.Alpha.FirstTime = 0.0f;
            anim.Alpha.SecondTime = 0.0f;
            // With only ThirdTime at 1 the cycle length is 1, so in a set with more stages this
            // stage is shown at full alpha for one unit of d_profile.Time, with no fade in, fade
            // out or blank gap.
            anim.Alpha.ThirdTime = 1.0f;
            anim.Alpha.FourthTime = 0.0f;
            anim.Alpha.Level = 1.0f;
            anim.Alpha.BlendType = 0;
            anim.Alpha.ThrobOn = false;
            anim.Alpha.ThrobMinLevel = 0.0f;
            // Throb is off by default, so this speed only matters once ThrobOn is set.
            anim.Alpha.ThrobSpeed = 0.5f;
            anim.Alpha.ThrobMultiplier = 1.0f;

            // A colour count of 0 makes drawSet leave the tint white and change only its alpha.
            anim.Colour.ColourCount = 0;
            anim.Colour.Colour1 = new Engine.ColourRGBA(Engine.Colour.White, 1.0f);
            anim.Colour.Colour2 = new Engine.ColourRGBA(Engine.Colour.White, 1.0f);
            anim.Colour.Colour3 = new Engine.ColourRGBA(Engine.Colour.White, 1.0f);
            anim.Colour.TransSpeed = 0.0f;
            anim.Colour.TransType2 = 0;

            // Default coordinates with ManualTile 1,1 give base coordinates 0,0,1,1, the whole
            // texture once.
            anim.TexCoords.UseDefault = true;
            anim.TexCoords.TileCoords = new Engine.TexCoords(0.0f, 0.0f, 1.0f, 1.0f);
            anim.TexCoords.ManualTile = new Vector2(
                    1.0f,
                    1.0f);
            // Both tile counts at 0 make drawSet draw one quad with the base coordinates.
            anim.TexCoords.TileCountX = 0;
            anim.TexCoords.TileCountY = 0;
            anim.TexCoords.Move = false;
            anim.TexCoords.TileSpeed = Vector2.Zero;

            // Rebuilds runtime state from the defaults just set, so the stage starts at its start
            // angle and area.
            this.UpdateStageState(anim);

            return true;
        }

        /// <summary>
        /// Set up the things for tweening (stage state).
        /// Called on create and new stage.
        /// </summary>
        public void UpdateStageState(
                PictureStage stage)
        {
            // A null stage is logged and skipped.
            if (stage == null)
            {
                Log2.LogNoteD(null);
                return;
            }

            // StageState is a class, so the changes below go straight into the stage's own state.
            StageState state = stage.State;

            state.Transition.Progress = 0.0f;
            state.Transition.Direction = 1;
            // The current area starts as a copy of the start area, so a stage whose transition
            // kind is None is drawn at MainArea2.
            state.Transition.CurrentArea = new Engine.Dimension(in stage.Transition.MainArea2);

            // Rotation restarts at the start angle moving forward.
            state.Rotation.Angle = stage.Rotation.StartAngle;
            state.Rotation.Direction = 1;

            // Throb values restart at zero; a throbbing stage gets its first real AlphaValue on
            // the next AdvanceAnimation, while a non-throbbing one is drawn at Level.
            state.Alpha.AlphaValue = 0.0f;
            state.Alpha.ThrobPhase = 0.0f;

            // Colour cycling restarts at the first colour with no blend progress.
            state.Colour.CurrentColour = stage.Colour.Colour1;
            state.Colour.ColourIndex = 0;
            state.Colour.BlendProgress = 0.0f;
            state.Colour.BlendAccumulator = 0.0f;

            // Derived data follows the reset in this order: alpha timing columns, texture
            // coordinates from the settings, then a new random offset for Random transitions.
            this.ApplyAlphaSettings(
                in stage.Alpha,
                ref state.Alpha);

            this.ApplyStageTexCoords(
                ref stage);

            this.ApplyTransitionOffset(
                in stage.Transition,
                ref state.Transition);
        }

        /// <summary>
        /// Split up the timings into a sums array for fast calculations.
        /// </summary>
        public void ApplyAlphaSettings(
            in AlphaSettings settings,
            ref AlphaState state)
        {
            // A null settings or state object is logged and nothing changes.
            if (settings == null ||
                state == null)
            {
                Log2.LogNoteD(null);
                return;
            }

            // Both timing columns start as the raw times; column 0 keeps them as they are.
            for (int x = 0; x < 2; x++)
            {
                state.FirstTimes[x] = settings.FirstTime;
                state.SecondTimes[x] = settings.SecondTime;
                state.ThirdTimes[x] = settings.ThirdTime;
                state.FourthTimes[x] = settings.FourthTime;
            }

            // Column 1 caps each time at 5.
            if (settings.FirstTime > 5.0f)
            {
                state.FirstTimes[1] = 5.0f;
            }
            if (settings.SecondTime > 5.0f)
            {
                state.SecondTimes[1] = 5.0f;
            }
            if (settings.ThirdTime > 5.0f)
            {
                state.ThirdTimes[1] = 5.0f;
            }
            if (settings.FourthTime > 5.0f)
            {
                state.FourthTimes[1] = 5.0f;
            }

            // In column 1, a time above 10 is then divided by 10; for example 12 becomes 5 and
            // then 0.5, 7 becomes 5, and 3 stays 3.
            if (settings.FirstTime > 10.0f)
            {
                state.FirstTimes[1] /= 10.0f;
            }
            if (settings.SecondTime > 10.0f)
            {
                state.SecondTimes[1] /= 10.0f;
            }
            if (settings.ThirdTime > 10.0f)
            {
                state.ThirdTimes[1] /= 10.0f;
            }
            if (settings.FourthTime > 10.0f)
            {
                state.FourthTimes[1] /= 10.0f;
            }

            // Each column's cycle length is the sum of its four times; for example times 1, 1, 3
            // and 0.5 give 5.5, which AdvanceAnimation uses to decide when to switch stages.
            for (int x = 0; x < 2; x++)
            {
                state.CycleLengths[x] = state.ThirdTimes[x] + state.FirstTimes[x] + state.SecondTimes[x] + state.FourthTimes[x];
            }
        }

        /// <summary>
        /// Set the texture coords of a stage from its settings.
        /// </summary>
        public void ApplyTexCoords(
                int set_num,
                int stage_num)
        {
            // Same work as ApplyStageTexCoords, but finds the stage by set and stage index and
            // logs bad indices.
            if (set_num < 0 ||
                set_num >= d_sets.Count)
            {
                Log2.LogStep("Bad set num: " + set_num.ToString());
                return;
            }

            if (stage_num < 0 ||
                stage_num >= d_sets[set_num].Stages2.Count)
            {
                Log2.LogStep("Bad stage num: " + stage_num.ToString());
                return;
            }

            // The stage is changed in place, so the next draw uses the new coordinates.
            PictureStage anim = d_sets[set_num].Stages2[stage_num];

            // Default coordinates span 0 to ManualTile in each direction; for example ManualTile
            // 2,1 gives U from 0 to 2 and V from 0 to 1.
            if (anim.TexCoords.UseDefault)
            {
                anim.State.TexCoords.BaseCoords = new Engine.TexCoords(
                    0.0f,
                    0.0f,
                    anim.TexCoords.ManualTile.X,
                    anim.TexCoords.ManualTile.Y);
                // Tile coordinates for the mirrored copies are rebuilt from the new base
                // coordinates.
                anim.State.TexCoords.BuildTileCoords(
                    in anim.TexCoords.ManualTile);
                return;
            }

            // Otherwise the stored tile coordinates are copied as the base; ManualTile still sets
            // the mirrored tiles' widths.
            anim.State.TexCoords.BaseCoords = new Engine.TexCoords(in anim.TexCoords.TileCoords);
            anim.State.TexCoords.BuildTileCoords(
                in anim.TexCoords.ManualTile);
        }

        public void ApplyStageTexCoords(
                ref PictureStage stage)
        {
            if (stage == null)
            {
                Log2.LogNoteD(null);
                return;
            }

            // Default coordinates span 0 to ManualTile; ManualTile 1,1 gives the whole texture
            // once.
            if (stage.TexCoords.UseDefault)
            {
                stage.State.TexCoords.BaseCoords = new Engine.TexCoords(
                    0.0f,
                    0.0f,
                    stage.TexCoords.ManualTile.X,
                    stage.TexCoords.ManualTile.Y);
                stage.State.TexCoords.BuildTileCoords(
                    in stage.TexCoords.ManualTile);
                return;
            }

            // Non-default stages start from their stored tile coordinates.
            stage.State.TexCoords.BaseCoords = new Engine.TexCoords(in stage.TexCoords.TileCoords);
            stage.State.TexCoords.BuildTileCoords(
                in stage.TexCoords.ManualTile);
        }

        /// <summary>
        /// Pick a new random offset inside the random area.
        /// </summary>
        public void ApplyTransitionOffset(
            in TransitionSettings settings,
            ref TransitionState state)
        {
            if (settings == null ||
                state == null)
            {
                Log2.LogNoteD(null);
                return;
            }

            // Do nothing if not random.

            if (settings.Kind != TransitionKind.Random)
            {
                return;
            }

            // Offsets are drawn so a MainArea2-sized area stays inside the random area; for
            // example RandomArea X 0 and W 1 with a main width of 0.25 gives X between 0 and 0.75.
            state.CurrentOffset.X = TimeUtil.Random(
                                settings.RandomArea.X,
                                settings.RandomArea.X + settings.RandomArea.W - settings.MainArea2.W,
                                false);
            // Same rule for Y against the random area's height and the main area's height.
            state.CurrentOffset.Y = TimeUtil.Random(
                                settings.RandomArea.Y,
                                settings.RandomArea.Y + settings.RandomArea.H - settings.MainArea2.H,
                                false);
        }

        /// <summary>
        /// Delete a stage from a set.
        /// </summary>
        public bool RemoveStage(
            PictureSet set,
            int stage_num)
        {
            // An empty set is rejected here, since IsValidSet is called with any_size false.
            if (!this.IsValidSet(
                    set,
                    false))
            {
                return false;
            }

            if (stage_num < 0 ||
                stage_num >= set.Stages2.Count)
            {
                Log2.LogStep("Invalid stage num " + stage_num.ToString() + ".");
                return false;
            }

            // Remembers whether graphics existed so they are rebuilt only in that case.
            bool was_gen = this.IsCreated();

            // Graphics are released before the list changes and rebuilt afterwards, because
            // CreateGraphics loads only textures that some shown stage still uses.
            this.ReleaseGraphics(-1);

            // Removing the only stage leaves the set in d_sets with no stages, so GetSet returns
            // null for it and drawSet and CreateGraphics skip it.
            if (set.Stages2.Count == 1)
            {
                set.Stages2.Clear();
            }
            else
            {
                set.Stages2.RemoveAt(
                    stage_num);
            }

            // Rebuilds every texture still in use by a shown stage.
            if (was_gen)
            {
                this.CreateGraphics(-1);
            }

            return true;
        }

        /// <summary>
        /// Delete a set from the list of sets.
        /// </summary>
        public bool RemoveSet(
                int set_num)
        {
            // An out-of-range index is logged and nothing changes.
            if (set_num < 0 ||
                set_num >= d_sets.Count)
            {
                Log2.LogStep("Invalid set num " + set_num.ToString() + ".");
                return false;
            }

            // Remembers whether graphics existed so they are rebuilt only in that case.
            bool was_gen = this.IsCreated();

            // Released first so no loaded texture outlives the stages that used it.
            this.ReleaseGraphics(-1);

            // Removing the last set empties its stages and then the list; otherwise the chosen
            // set's stages are cleared before it leaves the list, so other holders of it see no
            // stages.
            if (d_sets.Count == 1)
            {
                this.ClearSetStages(
                     0);

                d_sets.Clear();
            }
            else
            {
                this.ClearSetStages(
                     set_num);

                d_sets.RemoveAt(
                        set_num);
            }

            if (was_gen)
            {
                // Rebuilds the textures still in use by the remaining shown stages.
                this.CreateGraphics(-1);
            }

            return true;
        }

        // Do main textures.

        /// <summary>
        /// Add the path and name of a graphic to the list of textures.
        /// </summary>
        public bool AddTexture(
                string file_path,
                string filename)
        {
            // A missing file name fails before anything is added.
            if (filename == null ||
                StringUtil.IsEmpty(filename))
            {
                Log2.LogStep("No filename");
                return false;
            }

            // The path checked for existence prefers the given directory, then the base path, then
            // the bare name; for example an empty file_path with base path "data" checks
            // "data/pic.png".
            string file;
            if (StringUtil.IsNotEmpty(file_path))
            {
                file = file_path + "/" + filename;
            }
            else if (StringUtil.IsNotEmpty(d_curr_path))
            {
                file = d_curr_path + "/" + filename;
            }
            else
            {
                file = filename;
            }

            // The file must exist when it is added; otherwise nothing is added and false is
            // returned.
            if (!FileStore.Exists(
                    file,
                    true))
            {
                return false;
            }

            // Directory stores file_path as given, possibly empty, rather than the path checked
            // above, so later loads fall back to whatever base path is current at that time.
            PictureTexture new_texture = new PictureTexture()
            {
                Directory = file_path,
                FileName = filename
            };

            // The new texture takes the next index, so stage texture numbers already in use keep
            // pointing at the same files.
            d_textures.Add(
                new_texture);

            // When graphics exist, everything is released and created again, although only
            // textures used by shown stages actually load.
            if (d_graph_created)
            {
                this.ReleaseGraphics(-1);

                this.CreateGraphics(-1);
            }

            return true;
        }

        /// <summary>
        /// Remove the texture at the texture number.
        /// </summary>
        public bool RemoveTexture(
            int tex_num)
        {
            // Checked before the index test so a missing list is reported instead of read.
            if (this.d_textures == null)
            {
                Log2.LogStep("No textures");
                return false;
            }

            // An index outside the list is logged and nothing changes.
            if (tex_num < 0 ||
                tex_num >= this.d_textures.Count)
            {
                Log2.LogStep("Invalid tex num " + tex_num.ToString() + ".");
                return false;
            }

            // Update stages using textures after this one.

            bool was_gen = d_graph_created;

            // Graphics are released before renumbering, so no loaded Picture stays attached to a
            // list position that changes.
            this.ReleaseGraphics(-1);

            // Stage texture numbers above the removed one shift down by one and those equal to it
            // become -1; for example removing texture 1 from three turns a stage using 2 into 1
            // and a stage using 1 into -1.
            for (int j = 0; j < this.GetSetCount(); j++)
            {
                for (int s = 0; s < this.GetStageCount(d_sets[j]); s++)
                {
                    PictureStage stage = this.GetStage(
                           d_sets[j],
                           s);

                    if (stage != null)
                    {
                        if (stage.TextureIndex > tex_num)
                        {
                            stage.TextureIndex--;
                        }
                        else if (stage.TextureIndex == tex_num)
                        {
                            stage.TextureIndex = -1;
                        }
                    }
                }
            }

            // The entry leaves the list only after all stages have been renumbered to match the
            // new positions.
            this.d_textures.RemoveAt(
                tex_num);

            // Rebuilds the textures still in use by shown stages.
            if (was_gen)
            {
                this.CreateGraphics(-1);
            }

            return true;
        }

        public int GetTextureCount()
        {
            return d_textures.Count;
        }

        /// <summary>
        /// Get the path and name of a texture at the num pos.
        /// </summary>
        public PictureTexture GetTexture(
                int num)
        {
            // Out-of-range numbers, including the -1 that marks a stage without texture, log and
            // return null.
            if (num < 0 ||
                num >= d_textures.Count)
            {
                Log2.LogStep("Invalid tex num " + num.ToString() + ".");
                return null;
            }

            return d_textures[num];
        }

        // Use these functions to access all sets and stages below.

        public int GetSetCount()
        {
            return d_sets.Count;
        }

        public PictureSet GetSet(
            int set_num)
        {
            // An out-of-range index is logged and null is returned.
            if (set_num < 0 ||
                set_num >= d_sets.Count)
            {
                Log2.LogStep("Invalid set num " + set_num.ToString() + ".");
                return null;
            }
            // A set with no stages also returns null, so loops that go through GetSet, such as
            // CreateGraphics and drawSet, skip empty sets.
            if (d_sets[set_num].Stages2.Count < 1)
            {
                Log2.LogStep("Set num " + set_num.ToString() + " has no stages.");
                return null;
            }

            return d_sets[set_num];
        }

        /// <summary>
        /// Unlike GetSet, this returns the playback of a set even when it has no stages.
        /// </summary>
        public SetPlayback GetSetPlayback(
            int num)
        {
            if (num < 0 ||
                num >= d_sets.Count)
            {
                Log2.LogStep("Invalid set num " + num.ToString() + ".");
                return null;
            }
            return d_sets[num].Playback;
        }

        /// <summary>
        /// A null set counts as having no stages.
        /// </summary>
        public int GetStageCount(
            PictureSet set)
        {
            if (set == null)
            {
                Log2.LogNoteD(null);
                return 0;
            }

            return set.Stages2.Count;
        }

        /// <summary>
        /// Bounds-checked access; callers such as RemoveTexture still test the result for null.
        /// </summary>
        public PictureStage GetStage(
                PictureSet set,
                int stage_num)
        {
            if (set == null)
            {
                Log2.LogNoteD(null);
                return null;
            }

            if (stage_num < 0 ||
                stage_num >= set.Stages2.Count)
            {
                Log2.LogStep("Invalid stage num " + stage_num.ToString() + ".");
                return null;
            }

            return set.Stages2[stage_num];
        }

        /// <summary>
        /// Returns the stage's own runtime state, not the state a locked stage borrows from the
        /// first stage.
        /// </summary>
        public StageState GetStageState(
            PictureSet set,
            int stage_num)
        {
            if (set == null)
            {
                Log2.LogNoteD(null);
                return null;
            }

            if (stage_num < 0 ||
                stage_num >= set.Stages2.Count)
            {
                Log2.LogStep("Invalid stage num " + stage_num.ToString() + ".");
                return null;
            }

            return set.Stages2[stage_num].State;
        }

        /// <summary>
        /// Turn checking the texture files for changes on or off.
        /// </summary>
        public void SetAutoReload(
                bool auto_checks = true)
        {
            // Turning checks off leaves recorded write times in place; turning them on again
            // records new baselines.
            d_auto_checks = auto_checks;

            if (d_auto_checks)
            {
                // Records each texture file's current write time as the baseline auto_check
                // compares against; textures added after this call have no baseline and are not
                // checked until this runs again.
                for (int i = 0; i < d_textures.Count; i++)
                {
                    PictureTexture texture = d_textures[i];

                    if (texture != null &&
                        StringUtil.IsNotEmpty(texture.FileName))
                    {
                        string pfpath = this.get_full_path(
                             texture);
                        if (StringUtil.IsNotEmpty(pfpath))
                        {
                            texture.FileWriteTime = FileStore.GetLastWriteTime(
                                 pfpath);
                        }
                    }
                    else
                    {
                        texture.FileWriteTime = null;
                    }
                }
            }
        }

        /// <summary>
        /// Load the textures into graphics. If tex_num >= 0 then use only
        /// the single texture at that texture number.
        ///
        /// Only textures used by shown stages are loaded.
        /// </summary>
        /// Return true if ready.
        public bool CreateGraphics(
            int tex_num = -1)
        {
            // Stays true unless a texture that needs loading is missing, fails to load or has no
            // file name.
            bool all_pass = true;

            // With no textures the method returns at once and leaves d_graph_created as it was, so
            // IsCreated can stay false.
            if (d_textures.Count < 1)
            {
                return true;  // None to do.
            }

            // A second full call goes on, reusing existing Picture objects and loading their files
            // into them again.
            if (d_graph_created &&
                tex_num < 0)
            {
                Log2.LogStep("Graphics already created (continuing...)");
            }

            // With tex_num at -1 every texture is visited; otherwise only the one at tex_num is
            // considered.
            for (int tex_counter = 0; tex_counter < d_textures.Count; tex_counter++)
            {
                PictureTexture texture = d_textures[tex_counter];

                // Textures other than the requested one fall through to the filename log below
                // only when tex_num is -1, which cannot happen here, so in single mode they are
                // silently skipped.
                if (tex_num < 0 ||
                    tex_counter == tex_num)
                {
                    if (StringUtil.IsNotEmpty(texture.FileName))
                    {
                        // A texture is loaded only if at least one stage in a non-empty set uses
                        // it and that stage is shown.
                        bool check_this_tex = false;
                        int set_num;
                        PictureSet set;
                        int stage_num;
                        PictureStage stage;
                        bool drawing_on;
                        // Sets without stages are skipped because GetSet returns null for them.
                        for (set_num = 0; set_num < this.d_sets.Count; set_num++)
                        {
                            set = this.GetSet(
                                     set_num);

                            if (set != null)
                            {
                                for (stage_num = 0; stage_num < set.Stages2.Count; stage_num++)
                                {
                                    stage = set.Stages2[stage_num];

                                    if (stage.TextureIndex == tex_counter)
                                    {
                                        // The first stage and stages without an alpha lock use
                                        // their own show flag; a later stage with an alpha lock is
                                        // shown according to the first stage's flag, matching the
                                        // choice drawSet makes.
                                        if (stage_num == 0 ||
                                            !stage.LockAlpha)
                                        {
                                            drawing_on = stage.Alpha.Show2;
                                        }
                                        else
                                        {
                                            drawing_on = set.Stages2[0].Alpha.Show2;
                                        }
                                        if (drawing_on)
                                        {
                                            check_this_tex = true;
                                            // Setting both counters to their limits ends both
                                            // loops once one shown user has been found.
                                            stage_num = set.Stages2.Count;
                                            set_num = this.d_sets.Count;
                                        }
                                    }
                                }
                            }
                        }
                        // Textures no shown stage uses are skipped without counting as failures
                        // and without loading.
                        if (!check_this_tex)
                        {
                            continue;
                        }

                        // Only names longer than four characters ending in .png or .tga, in any
                        // case, count as images; for example "Sky.PNG" does, while ".png" alone
                        // does not.
                        bool is_image = false;
                        int len2 = texture.FileName.Length;
                        if (len2 > 4 &&
                            (texture.FileName.Substring(len2 - 4).Equals(
                                ".png",
                                StringComparison.OrdinalIgnoreCase) ||
                             texture.FileName.Substring(len2 - 4).Equals(
                                 ".tga",
                                 StringComparison.OrdinalIgnoreCase)))
                        {
                            is_image = true;  // Picture from .png or .tga file.
                        }

                        string pfpath = this.get_full_path(
                             texture);
                        // A texture whose path cannot be resolved is skipped without counting as a
                        // failure.
                        if (!StringUtil.IsNotEmpty(pfpath))
                        {
                            continue;
                        }

                        // A missing file leaves any earlier Picture in place and counts as a
                        // failure below.
                        if (FileStore.Exists(
                                pfpath,
                                true))
                        {
                            // An existing Picture is reused so a reload does not leave an old
                            // Texture undestroyed.
                            if (texture.Picture == null)
                            {
                                texture.Picture = new Texture(
                                        this.d_profile,
                                        "Picture",
                                        false);
                            }

                            // Image files load with true and the sRGB pass, all other files with
                            // false and the linear pass.
                            if (is_image)
                            {
                                texture.Picture.LoadFromFile(
                                    pfpath,
                                    true,
                                    Texture.RenderPass.Srgb);
                            }
                            else
                            {
                                texture.Picture.LoadFromFile(
                                    pfpath,
                                    false,
                                    Texture.RenderPass.Linear);
                            }

                            // A texture that reports itself created counts as a success.
                            if (texture.Picture.IsCreated())
                            {
                                continue;
                            }

                            // The load ran but produced no texture.
                            all_pass = false;
                            continue;
                        }

                        // Reached when the file does not exist.
                        all_pass = false;
                        continue;
                    }
                }
                // In full mode this is reached only for a texture with an empty file name, which
                // is logged and counts as a failure.
                if (tex_num < 0)
                {
                    Log2.LogStep("No texture filename");
                    all_pass = false;
                }
            } // All textures.

            // The created flag is set after any full pass, even one with failures, so later edits
            // still release and rebuild.
            if (tex_num < 0)
            {
                this.d_graph_created = true;
            }

            // True only if every texture this call needed to load loaded.
            return all_pass;
        }

        /// <summary>
        /// Destroy the textures in graphics (but keep path and name).
        /// </summary>
        public void ReleaseGraphics(
                int tex_num = -1)
        {
            // A full release does nothing when graphics were never created; a single-texture
            // release runs anyway.
            if (!this.d_graph_created &&
                tex_num < 0)
            {
                return;
            }
            for (int i = 0; i < d_textures.Count; i++)
            {
                PictureTexture texture = d_textures[i];

                // Entries without a Picture are skipped, so releasing twice does no harm.
                if (texture.Picture != null)
                {
                    if (tex_num < 0 ||
                        i == tex_num)
                    {
                        // The Picture is destroyed and nulled, so CreateGraphics makes a fresh
                        // Texture next time and drawSet skips the stage meanwhile.
                        texture.Picture.Destroy();
                        texture.Picture = null;
                    }
                }
            }

            // Only a full release clears the created flag; releasing one texture leaves it as it
            // was.
            if (tex_num < 0)
            {
                this.d_graph_created = false;
            }
        }

        /// <summary>
        /// Builds the load path for a texture, preferring the registered resolver and otherwise
        /// joining directory and file name with a slash.
        /// </summary>
        private string get_full_path(
                PictureTexture tex)
        {
            // With a resolver, the texture's own directory wins, then the base path when non-null
            // (an empty base path is passed on as is), and otherwise null is passed as the
            // directory.
            if (d_get_full_path != null)
            {
                string full_path;
                if (StringUtil.IsNotEmpty(tex.Directory))
                {
                    full_path = d_get_full_path(
                           tex.Directory,
                           tex.FileName);
                }
                else if (this.d_curr_path != null)
                {
                    full_path = d_get_full_path(
                          this.d_curr_path,
                          tex.FileName);
                }
                else
                {
                    full_path = d_get_full_path(
                          null,
                          tex.FileName);
                }

                // An empty result from the resolver is logged and returned as null, which callers
                // treat as "skip this texture".
                if (StringUtil.IsEmpty(full_path))
                {
                    Log2.LogStep("No file returned for <" + tex.FileName + ">");
                    return null;
                }

                return full_path;
            }

            // Without a resolver, for example Directory empty and base path "data" with file
            // "pic.png" give "data/pic.png", and with both empty just "pic.png".
            if (StringUtil.IsNotEmpty(tex.Directory))
            {
                return tex.Directory + "/" + tex.FileName;
            }
            else if (StringUtil.IsNotEmpty(d_curr_path))
            {
                return d_curr_path + "/" + tex.FileName;
            }

            return tex.FileName;
        }

        // Tweening for transformation.

        /// <summary>
        /// Advance the animation of every set by the frame time.
        ///
        /// Return true if anything changed.
        /// </summary>
        /// <returns></returns>
        public bool AdvanceAnimation(
            float alpha = 1.0f,
            bool view_reset = false)
        {
            // The frame step is FrameTime scaled by alpha, so alpha 0.5 moves every animation half
            // as far as normal this call.
            float alpha_ms = d_profile.FrameTime * alpha;
            bool changes = false;
            // The set count is read once before the loop; no set is added or removed during the
            // loop.
            for (int j = d_sets.Count, i = 0; i < j; i++)  // Each set.
            {
                PictureSet set = d_sets[i];

                SetPlayback playback = set.Playback;

                // A set whose stage index is out of range, for example after SetStageIndex with a
                // bad number or for an empty set, is skipped entirely and never switches stage.
                if (playback.StageIndex >= 0 &&
                    playback.StageIndex < set.Stages2.Count)
                {
                    TransitionSettings anim_main;
                    TransitionState anim_main_state;
                    RotationSettings anim_rot;
                    RotationState anim_rot_state;
                    AlphaSettings anim_alpha;
                    AlphaState anim_alpha_state;
                    ColourSettings anim_col;
                    ColourState anim_col_state;
                    TexCoordSettings anim_tc;
                    TileTexCoords anim_tc_state;

                    PictureStage anim = set.Stages2[playback.StageIndex];
                    StageState anim_total = set.Stages2[playback.StageIndex].State;

                    // Stage switching only happens in sets with more than one stage; a single
                    // stage keeps running its own animations.
                    if (set.Stages2.Count > 1) // more than one stage.
                    {
                        // The timing that decides the switch comes from the first stage when the
                        // current later stage locks alpha.
                        if (playback.StageIndex > 0 &&
                            anim.LockAlpha)
                        {
                            anim_alpha_state = set.Stages2[0].State.Alpha;
                        }
                        else
                        {
                            anim_alpha_state = anim_total.Alpha;
                        }

                        // The colour state is chosen here for the switch check's branch, then
                        // chosen again after a switch below.
                        if (playback.StageIndex > 0 &&
                            anim.LockColour)
                        {
                            anim_col_state = set.Stages2[0].State.Colour;
                        }
                        else
                        {
                            anim_col_state = anim_total.Colour;
                        }

                        // The stage switches once Time reaches LastChangeTime plus the current
                        // column's cycle length, for example change time 10 with cycle 5.5
                        // switches at 15.5; the new change time is the actual current time, so a
                        // late frame delays later switches rather than catching up.
                        if (view_reset ||
                            d_profile.Time >= playback.LastChangeTime + anim_alpha_state.CycleLengths[playback.CycleIndex])  // time to next stage
                        {
                            playback.LastChangeTime = d_profile.Time;

                            if (view_reset)
                            {
                                // On a view reset the stage is picked at random and then advanced
                                // by one below; for example three stages and a random 2 give 3,
                                // which wraps to 0.
                                playback.StageIndex = TimeUtil.Random(
                                    set.Stages2.Count,
                                    false);
                            }

                            playback.StageIndex++;
                            if (playback.StageIndex >=
                                set.Stages2.Count)
                            {
                                playback.StageIndex = 0;
                            }

                            // After a switch, the stage and its state are looked up again so the
                            // rest of this pass animates the new stage.
                            anim = set.Stages2[playback.StageIndex];
                            anim_total = set.Stages2[playback.StageIndex].State;

                            if (!changes)
                            {
                                changes = true;  // Picture view change.
                            }
                        }

                        // Locks take effect only for stages after the first; the first stage
                        // always uses its own settings and state.
                        if (playback.StageIndex > 0)
                        {
                            if (anim.LockTransition)
                            {
                                anim_main = set.Stages2[0].Transition;
                                anim_main_state = set.Stages2[0].State.Transition;
                            }
                            else
                            {
                                anim_main = anim.Transition;
                                anim_main_state = anim_total.Transition;
                            }

                            if (anim.LockRotation)
                            {
                                anim_rot = set.Stages2[0].Rotation;
                                anim_rot_state = set.Stages2[0].State.Rotation;
                            }
                            else
                            {
                                anim_rot = anim.Rotation;
                                anim_rot_state = anim_total.Rotation;
                            }

                            if (anim.LockAlpha)
                            {
                                anim_alpha = set.Stages2[0].Alpha;
                                anim_alpha_state = set.Stages2[0].State.Alpha;
                            }
                            else
                            {
                                anim_alpha = anim.Alpha;
                                anim_alpha_state = anim_total.Alpha;
                            }

                            if (anim.LockColour)
                            {
                                anim_col = set.Stages2[0].Colour;
                                anim_col_state = set.Stages2[0].State.Colour;
                            }
                            else
                            {
                                anim_col = anim.Colour;
                                anim_col_state = anim_total.Colour;
                            }

                            if (anim.LockTexCoords)
                            {
                                anim_tc = set.Stages2[0].TexCoords;
                                anim_tc_state = set.Stages2[0].State.TexCoords;
                            }
                            else
                            {
                                anim_tc = anim.TexCoords;
                                anim_tc_state = anim_total.TexCoords;
                            }
                        }
                        else
                        {
                            anim_main = anim.Transition;
                            anim_main_state = anim_total.Transition;

                            anim_rot = anim.Rotation;
                            anim_rot_state = anim_total.Rotation;

                            anim_alpha = anim.Alpha;
                            anim_alpha_state = anim_total.Alpha;

                            anim_col = anim.Colour;
                            anim_col_state = anim_total.Colour;

                            anim_tc = anim.TexCoords;
                            anim_tc_state = anim_total.TexCoords;
                        }
                    }
                    else
                    {
                        anim_main = anim.Transition;
                        anim_main_state = anim_total.Transition;

                        anim_rot = anim.Rotation;
                        anim_rot_state = anim_total.Rotation;

                        anim_alpha = anim.Alpha;
                        anim_alpha_state = anim_total.Alpha;

                        anim_col = anim.Colour;
                        anim_col_state = anim_total.Colour;

                        anim_tc = anim.TexCoords;
                        anim_tc_state = anim_total.TexCoords;
                    }

                    // Relies on None being the lowest TransitionKind value, so every other kind
                    // animates the area.
                    if (anim_main.Kind > TransitionKind.None)  // main
                    {
                        if (anim_main.Kind == TransitionKind.Loop)
                        {
                            // On a view reset a moving loop jumps to a random point in its cycle.
                            if (view_reset &&
                                anim_main.SpeedX != 0.0f)
                            {
                                anim_main_state.Progress = TimeUtil.Random(
                                        1.0f,
                                        false);
                            }

                            // Progress moves by SpeedX times SpeedY times the frame step; for
                            // example 0.5 and 1 with a step of 0.02 add 0.01 each call.
                            anim_main_state.Progress += anim_main.SpeedX * anim_main.SpeedY * alpha_ms;
                            if (anim_main_state.Progress >= 1.0f)
                            {
                                // Subtracting one keeps the overshoot, so 1.03 becomes 0.03 and
                                // the loop runs smoothly past its end.
                                anim_main_state.Progress--;
                            }
                            if (!changes)
                            {
                                changes = true;  // Picture view change.
                            }
                        }
                        else if (anim_main.Kind != TransitionKind.Random)
                        {
                            // PingPong and Sine go back and forth between 0 and 1; Random does not
                            // use Progress here. A view reset gives them a random direction and
                            // position.
                            if (view_reset &&
                                    anim_main.SpeedX != 0.0f)
                            {
                                anim_main_state.Direction = TimeUtil.RandomDirection();
                                anim_main_state.Progress = TimeUtil.Random(
                                        1.0f,
                                        false);
                            }

                            // Moving forward, Progress is clamped at 1 and turns back; for example
                            // 0.99 plus 0.02 becomes 1 with direction -1.
                            if (anim_main_state.Direction >= 0)
                            {
                                anim_main_state.Progress += anim_main.SpeedX * anim_main.SpeedY * alpha_ms;
                                if (anim_main_state.Progress >= 1.0f)
                                {
                                    anim_main_state.Progress = 1.0f;
                                    anim_main_state.Direction = -1;
                                }
                                if (!changes)
                                {
                                    changes = true;  // Picture view change.
                                }
                            }
                            else if (anim_main_state.Direction < 0)
                            {
                                // Moving back, Progress is clamped at 0 and turns forward again.
                                anim_main_state.Progress -= anim_main.SpeedX * anim_main.SpeedY * alpha_ms;
                                if (anim_main_state.Progress <= 0.0f)
                                {
                                    anim_main_state.Progress = 0.0f;
                                    anim_main_state.Direction = 1;
                                }
                                if (!changes)
                                {
                                    changes = true;  // Picture view change.
                                }
                            }
                        }
                        // The area is recomputed for every kind other than None, including Random,
                        // which uses the alpha value and the random offset.
                        this.tweenMain(
                                anim_main,
                                anim_main_state,
                                anim_alpha_state);
                    }

                    // With rotation disabled the angle is left as it is, and drawSet does not
                    // rotate.
                    if (anim_rot.Enabled)
                    {
                        // Modes 1 and 2 spin, mode 3 swings linearly between the two angles,
                        // higher modes swing with a sine curve, and mode 0 or below holds the
                        // start angle.
                        if (anim_rot.Mode > 0)
                        {
                            if (anim_rot.Mode <= 2)
                            {
                                if (view_reset &&
                                    anim_rot.RotationSpeed != 0.0f)
                                {
                                    // On a view reset mode 1 starts at a random angle between
                                    // start and end, and mode 2 anywhere in a full turn.
                                    if (anim_rot.Mode == 1)
                                    {
                                        anim_rot_state.Angle = TimeUtil.Random(
                                            anim_rot.StartAngle,
                                            anim_rot.EndAngle,
                                            false);
                                    }
                                    else
                                    {
                                        anim_rot_state.Angle = TimeUtil.Random(
                                                360.0f,
                                                false);
                                    }
                                }

                                // The angle grows by RotationSpeed times SpeedMultiplier times the
                                // frame step.
                                anim_rot_state.Angle += anim_rot.RotationSpeed * anim_rot.SpeedMultiplier * alpha_ms;
                                if (anim_rot.Mode == 1)
                                {
                                    // In mode 1, passing the end angle jumps back to the start and
                                    // drops the overshoot; for example start 0, end 90 and an
                                    // angle of 91 give 0.
                                    if (anim_rot_state.Angle >= anim_rot.EndAngle)
                                    {
                                        anim_rot_state.Angle = anim_rot.StartAngle;  // At end set new start.
                                    }
                                }
                                else if (anim_rot_state.Angle >= 360.0f)
                                {
                                    // In mode 2 the angle wraps within a full turn, keeping the
                                    // overshoot; 361 becomes 1.
                                    anim_rot_state.Angle -= 360.0f;  // Clockwise style.
                                }
                                if (!changes)
                                {
                                    changes = true;  // Picture view change.
                                }
                            }
                            else if (anim_rot.Mode == 3)
                            {
                                // On a view reset mode 3 picks a random direction and a random
                                // angle between the lower and higher of the two angles.
                                if (view_reset &&
                                        anim_rot.RotationSpeed != 0.0f)
                                {
                                    anim_rot_state.Direction = TimeUtil.RandomDirection();
                                    if (anim_rot.EndAngle > anim_rot.StartAngle)
                                    {
                                        anim_rot_state.Angle = TimeUtil.Random(
                                                anim_rot.StartAngle,
                                                anim_rot.EndAngle,
                                                false);
                                    }
                                    else
                                    {
                                        anim_rot_state.Angle = TimeUtil.Random(
                                                anim_rot.EndAngle,
                                                anim_rot.StartAngle,
                                                false);
                                    }
                                }

                                // Moving forward, the angle is clamped at whichever of the two
                                // angles is larger and turns back; with equal angles neither test
                                // matches and no clamp happens.
                                if (anim_rot_state.Direction >= 0)
                                {
                                    anim_rot_state.Angle += anim_rot.RotationSpeed * anim_rot.SpeedMultiplier * alpha_ms;
                                    if (anim_rot.EndAngle > anim_rot.StartAngle &&
                                        anim_rot_state.Angle >= anim_rot.EndAngle)
                                    {
                                        anim_rot_state.Angle = anim_rot.EndAngle;
                                        anim_rot_state.Direction = -1;
                                    }
                                    else if (anim_rot.StartAngle > anim_rot.EndAngle &&
                                             anim_rot_state.Angle >= anim_rot.StartAngle)
                                    {
                                        anim_rot_state.Angle = anim_rot.StartAngle;
                                        anim_rot_state.Direction = -1;
                                    }
                                    if (!changes)
                                    {
                                        changes = true;  // Picture view change.
                                    }
                                }
                                else
                                {
                                    // Moving back, the angle is clamped at whichever of the two
                                    // angles is smaller and turns forward.
                                    anim_rot_state.Angle -= anim_rot.RotationSpeed * anim_rot.SpeedMultiplier * alpha_ms;
                                    if (anim_rot.StartAngle < anim_rot.EndAngle &&
                                        anim_rot_state.Angle <= anim_rot.StartAngle)
                                    {
                                        anim_rot_state.Angle = anim_rot.StartAngle;
                                        anim_rot_state.Direction = 1;
                                    }
                                    else if (anim_rot.EndAngle < anim_rot.StartAngle &&
                                             anim_rot_state.Angle <= anim_rot.EndAngle)
                                    {
                                        anim_rot_state.Angle = anim_rot.EndAngle;
                                        anim_rot_state.Direction = 1;
                                    }

                                    if (!changes)
                                    {
                                        changes = true;  // Picture view change.
                                    }
                                }
                            }
                            else if (anim_rot.EndAngle != anim_rot.StartAngle)
                            {
                                // On a view reset the sine swing picks a random direction and a
                                // random phase.
                                if (view_reset &&
                                        anim_rot.RotationSpeed != 0.0f)
                                {
                                    anim_rot_state.Direction = TimeUtil.RandomDirection();
                                    anim_rot_state.Phase = TimeUtil.Random(
                                            1.0f,
                                            false);
                                }
                                // Dividing by the span turns degrees per step into phase per step;
                                // for example a span of 90 with speed 45 moves the phase by 0.5
                                // per unit of step.
                                float tween_step = MathUtil.Abs(
                                                       anim_rot.EndAngle - anim_rot.StartAngle);

                                if (anim_rot_state.Direction >= 0)
                                {
                                    anim_rot_state.Phase += anim_rot.RotationSpeed * anim_rot.SpeedMultiplier * alpha_ms / tween_step;
                                    // Phase is not clamped; only the direction flips, so the
                                    // overshoot is undone on following steps.
                                    if (anim_rot_state.Phase >= 1.0f)
                                    {
                                        anim_rot_state.Direction = -1;
                                    }
                                }
                                else
                                {
                                    anim_rot_state.Phase -= anim_rot.RotationSpeed * anim_rot.SpeedMultiplier * alpha_ms / tween_step;
                                    if (anim_rot_state.Phase <= 0.0f)
                                    {
                                        anim_rot_state.Direction = 1;
                                    }
                                }
                                float step_speed;
                                // The mapping is a sine of two full periods over the phase; for
                                // example phase 0 gives 0.5, 0.125 gives 1, 0.375 gives 0, 0.625
                                // gives 1 and 0.875 gives 0.
                                if (anim_rot_state.Phase < 0.5f)
                                {
                                    step_speed = 0.5f - (float)Math.Sin((1.0f - anim_rot_state.Phase * 2.0f) * MathHelper.TwoPi) * 0.5f;
                                }
                                else
                                {
                                    step_speed = (float)Math.Sin((anim_rot_state.Phase - 0.5f) * 2.0f * MathHelper.TwoPi) * 0.5f + 0.5f;
                                }
                                // The angle is the lower bound plus span times the factor; for
                                // example start 0, end 90 and factor 1 give 90.
                                if (anim_rot.EndAngle > anim_rot.StartAngle)
                                {
                                    anim_rot_state.Angle = (anim_rot.EndAngle - anim_rot.StartAngle) * step_speed + anim_rot.StartAngle;
                                }
                                else
                                {
                                    anim_rot_state.Angle = (anim_rot.StartAngle - anim_rot.EndAngle) * step_speed + anim_rot.EndAngle;
                                }
                                if (!changes)
                                {
                                    changes = true;  // Picture view change.
                                }
                            }
                            else if (anim_rot_state.Angle != anim_rot.StartAngle)
                            {
                                // With equal angles in the higher modes, the angle is set to the
                                // start angle once, counting as a change only when it moved.
                                anim_rot_state.Angle = anim_rot.StartAngle;
                                if (!changes)
                                {
                                    changes = true;  // Picture view change.
                                }
                            }
                        }
                        else if (anim_rot_state.Angle != anim_rot.StartAngle)
                        {
                            // Mode 0 or below holds the start angle, counting as a change only
                            // when the angle differs from it.
                            anim_rot_state.Angle = anim_rot.StartAngle;
                            if (!changes)
                            {
                                changes = true;  // Picture view change.
                            }
                        }
                    }

                    if (anim_alpha.ThrobOn)
                    {
                        // A view reset restarts the throb phase only when the throb would actually
                        // move.
                        if (view_reset &&
                                anim_alpha.ThrobSpeed != 0.0f &&
                                anim_alpha.ThrobMultiplier != 0.0f)
                        {
                            TimeUtil.ResetThrob(
                                out anim_alpha_state.ThrobPhase);
                        }

                        bool wrapped;
                        // The throb helper's result r is mapped to ThrobMinLevel plus r times
                        // (Level minus ThrobMinLevel); for example Level 1, minimum 0.2 and r 0.5
                        // give 0.6.
                        anim_alpha_state.AlphaValue = TimeUtil.AdvanceThrob(
                                ref anim_alpha_state.ThrobPhase,
                                alpha_ms * anim_alpha.ThrobSpeed * anim_alpha.ThrobMultiplier,
                                out wrapped) * (anim_alpha.Level - anim_alpha.ThrobMinLevel) + anim_alpha.ThrobMinLevel;

                        // Each time the throb wraps, a Random transition gets a new random offset;
                        // for other kinds ApplyTransitionOffset returns at once.
                        if (wrapped)
                        {
                            this.ApplyTransitionOffset(
                                    in anim_main,
                                    ref anim_main_state);
                        }

                        if (!changes)
                        {
                            changes = true;  // Picture view change.
                        }
                    }

                    // Colours cycle only with at least two colours and a positive speed, so the
                    // inner speed test always passes.
                    if (anim_col.ColourCount >= 2 &&
                            anim_col.TransSpeed > 0.0f)
                    {
                        if (view_reset &&
                                anim_col.TransSpeed != 0.0f)
                        {
                            TimeUtil.ResetCycle(
                                    out anim_col_state.BlendAccumulator);
                        }

                        bool wrapped;
                        // BlendProgress is the helper's position within the current blend, used as
                        // the lerp weight below.
                        anim_col_state.BlendProgress = TimeUtil.AdvanceCycle(
                                ref anim_col_state.BlendAccumulator,
                                alpha_ms * anim_col.TransSpeed,
                                out wrapped);

                        // Each wrap moves to the next colour pair, going back to 0 past the last;
                        // for example with three colours index 2 wraps to 0.
                        if (wrapped)
                        {
                            anim_col_state.ColourIndex++;
                            if (anim_col_state.ColourIndex >= anim_col.ColourCount)
                            {
                                anim_col_state.ColourIndex = 0;
                            }
                        }

                        if (anim_col.ColourCount == 2)// 2 cols.
                        {
                            // With two colours, index 0 blends the first into the second and index
                            // 1 blends back.
                            if (anim_col_state.ColourIndex == 0)
                            {
                                anim_col_state.CurrentColour = MathUtil.Lerp(
                                        in anim_col.Colour1,
                                        in anim_col.Colour2,
                                        anim_col_state.BlendProgress);
                            }
                            else
                            {
                                anim_col_state.CurrentColour = MathUtil.Lerp(
                                        in anim_col.Colour2,
                                        in anim_col.Colour1,
                                        anim_col_state.BlendProgress);
                            }
                        }
                        else if (anim_col.ColourCount == 3)// 3 cols.
                        {
                            // With three colours the blends run first to second, second to third,
                            // then third back to first.
                            if (anim_col_state.ColourIndex == 0)
                            {
                                anim_col_state.CurrentColour = MathUtil.Lerp(
                                        in anim_col.Colour1,
                                        in anim_col.Colour2,
                                        anim_col_state.BlendProgress);
                            }
                            else if (anim_col_state.ColourIndex == 1)
                            {
                                anim_col_state.CurrentColour = MathUtil.Lerp(
                                        in anim_col.Colour2,
                                        in anim_col.Colour3,
                                        anim_col_state.BlendProgress);
                            }
                            else
                            {
                                anim_col_state.CurrentColour = MathUtil.Lerp(
                                        in anim_col.Colour3,
                                        in anim_col.Colour1,
                                        anim_col_state.BlendProgress);
                            }
                        }
                        // Clamping keeps the blended colour's channels in range before drawSet
                        // uses it.
                        anim_col_state.CurrentColour.Clamp();
                    }

                    // Texture coordinates move only when Move is set, and each axis only when its
                    // speed is non-zero.
                    if (anim_tc.Move)
                    {
                        if (anim_tc.TileSpeed.X != 0.0f)
                        {
                            // On a view reset the U start jumps to a random position.
                            if (view_reset)
                            {
                                anim_tc_state.BaseCoords.TU1 = TimeUtil.Random(
                                        1.0f,
                                        false);
                            }
                            // The U start moves by the X speed times the frame step times the X
                            // repeat; for example speed 0.5, step 0.02 and repeat 2 add 0.02.
                            anim_tc_state.BaseCoords.TU1 += anim_tc.TileSpeed.X * alpha_ms * anim_tc.ManualTile.X;
                            if (anim_tc.UseDefault)
                            {
                                // Default coordinates wrap the start into 0 to 1 and keep the
                                // width at the repeat count; for example 1.05 becomes 0.05 with an
                                // end of 1.05 when the repeat is 1.
                                if (anim_tc_state.BaseCoords.TU1 >= 1.0f)
                                {
                                    anim_tc_state.BaseCoords.TU1 -= 1.0f;
                                }
                                else if (anim_tc_state.BaseCoords.TU1 < 0.0f)
                                {
                                    anim_tc_state.BaseCoords.TU1 += 1.0f;
                                }
                                anim_tc_state.BaseCoords.TU2 = anim_tc_state.BaseCoords.TU1 + anim_tc.ManualTile.X;
                            }
                            else
                            {
                                // Tile coordinates keep the tile's width times the repeat, and
                                // once the start passes the tile's right edge both ends snap back
                                // to the stored tile coordinates.
                                anim_tc_state.BaseCoords.TU2 = anim_tc_state.BaseCoords.TU1 + (anim_tc.TileCoords.TU2 - anim_tc.TileCoords.TU1) * anim_tc.ManualTile.X;
                                if (anim_tc_state.BaseCoords.TU1 > anim_tc.TileCoords.TU2)
                                {
                                    anim_tc_state.BaseCoords.TU1 = anim_tc.TileCoords.TU1;
                                    anim_tc_state.BaseCoords.TU2 = anim_tc.TileCoords.TU2;
                                }
                            }
                            if (!changes)
                            {
                                changes = true;  // Picture view change.
                            }
                        }
                        if (anim_tc.TileSpeed.Y != 0.0f)
                        {
                            // On a view reset the V start jumps to a random position.
                            if (view_reset)
                            {
                                anim_tc_state.BaseCoords.TV1 = TimeUtil.Random(
                                        1.0f,
                                        false);
                            }
                            // The V start moves by the Y speed times the frame step times the Y
                            // repeat.
                            anim_tc_state.BaseCoords.TV1 += anim_tc.TileSpeed.Y * alpha_ms * anim_tc.ManualTile.Y;
                            if (anim_tc.UseDefault)
                            {
                                // Default coordinates wrap V into 0 to 1 and keep the height at
                                // the repeat count.
                                if (anim_tc_state.BaseCoords.TV1 >= 1.0f)
                                {
                                    anim_tc_state.BaseCoords.TV1 -= 1.0f;
                                }
                                else if (anim_tc_state.BaseCoords.TV1 < 0.0f)
                                {
                                    anim_tc_state.BaseCoords.TV1 += 1.0f;
                                }
                                anim_tc_state.BaseCoords.TV2 = anim_tc_state.BaseCoords.TV1 + anim_tc.ManualTile.Y;
                            }
                            else
                            {
                                // Tile coordinates keep the tile's height times the repeat and
                                // snap back once the start passes the tile's bottom edge.
                                anim_tc_state.BaseCoords.TV2 = anim_tc_state.BaseCoords.TV1 + (anim_tc.TileCoords.TV2 - anim_tc.TileCoords.TV1) * anim_tc.ManualTile.Y;
                                if (anim_tc_state.BaseCoords.TV1 > anim_tc.TileCoords.TV2)
                                {
                                    anim_tc_state.BaseCoords.TV1 = anim_tc.TileCoords.TV1;
                                    anim_tc_state.BaseCoords.TV2 = anim_tc.TileCoords.TV2;
                                }
                            }
                            if (!changes)
                            {
                                changes = true;  // Picture view change.
                            }
                        }

                        // Make new UVs.

                        anim_tc_state.BuildTileCoords(
                                in anim_tc.ManualTile);
                    }
                } // each stage
            } // each set

            // The file check runs once per call, after all sets have been advanced.
            this.auto_check();

            // The result is true when any set switched stage or had any moving part this call,
            // including moves that left values unchanged.
            return changes;
        }

        /// <summary>
        /// Computes the drawn area of a transition from its progress; called from AdvanceAnimation
        /// only for kinds other than None.
        /// </summary>
        private void tweenMain(
            TransitionSettings anim_main,
            TransitionState anim_main_state,
            AlphaState anim_alpha_state)
        {
            // A null settings or state object is logged and skipped.
            if (anim_main == null ||
                anim_main_state == null)
            {
                Log2.LogNoteD(null);
                return;
            }

            // Sine runs Progress through the two-period sine factor before lerping from start to
            // end area; for example Progress 0.125 gives factor 1 and the end area, 0.375 gives
            // the start area.
            if (anim_main.Kind == TransitionKind.Sine)
            {
                float step_speed;
                if (anim_main_state.Progress < 0.5f)
                {
                    step_speed = 0.5f - (float)Math.Sin((1.0f - anim_main_state.Progress * 2.0f) * MathHelper.TwoPi) * 0.5f;
                }
                else
                {
                    step_speed = (float)Math.Sin((anim_main_state.Progress - 0.5f) * 2.0f * MathHelper.TwoPi) * 0.5f + 0.5f;
                }
                anim_main_state.CurrentArea = MathUtil.Lerp(
                        in anim_main.MainArea2,
                        in anim_main.EndArea,
                        step_speed);

                return;
            }

            // Random uses the current alpha value as the lerp weight for the area's size and then
            // moves it to the stored offset; for example alpha value 0.5 gives a size halfway
            // between the two areas.
            if (anim_main.Kind == TransitionKind.Random)
            {
                float tween_speed = anim_alpha_state.AlphaValue;
                anim_main_state.CurrentArea = MathUtil.Lerp(
                        in anim_main.MainArea2,
                        in anim_main.EndArea,
                        tween_speed);
                anim_main_state.CurrentArea.X = anim_main_state.CurrentOffset.X;
                anim_main_state.CurrentArea.Y = anim_main_state.CurrentOffset.Y;

                return;
            }

            // Loop and PingPong lerp linearly; for example Progress 0.25 gives the area a quarter
            // of the way from MainArea2 to EndArea.
            anim_main_state.CurrentArea = MathUtil.Lerp(
                    in anim_main.MainArea2,
                    in anim_main.EndArea,
                    anim_main_state.Progress);
        }

        public void Restart()
        {
            // A full step with view_reset true picks a random current stage in each multi-stage
            // set and random starting points for every moving animation.
            this.AdvanceAnimation(
                1.0f,
                true);
        }

        /// <summary>
        /// Reloads textures whose files changed on disk, at most once per d_reload_check_delay of
        /// wall-clock time, using DateTime.Now rather than the profile clock.
        /// </summary>
        private void auto_check()
        {
            if (!d_auto_checks)
            {
                return;
            }

            // The first call after a check only schedules the next one.
            if (!ReloadCheckTime.HasValue)
            {
                this.ReloadCheckTime = DateTime.Now.AddSeconds(d_reload_check_delay);
                return;
            }

            DateTime dt_check = DateTime.Now;

            // Returns until the scheduled wall-clock time has passed.
            if (dt_check < ReloadCheckTime)
            {
                return;
            }

            // Clearing the time means the next call schedules again, so checks come every 2
            // seconds plus the gap until the next AdvanceAnimation.
            ReloadCheckTime = null;

            // Check times for file updates.

            for (int j = 0; j < d_textures.Count; j++)
            {
                PictureTexture texture = d_textures[j];

                // Only textures with a baseline recorded by SetAutoReload are checked.
                if (texture.FileWriteTime.HasValue)
                {
                    string pfpath = this.get_full_path(
                         texture);
                    if (StringUtil.IsNotEmpty(pfpath))
                    {
                        DateTime? dt = FileStore.GetLastWriteTime(
                               pfpath);

                        // A newer write time than the baseline triggers a reload and becomes the
                        // new baseline, so each change reloads once.
                        if (dt.HasValue &&
                            dt.Value > texture.FileWriteTime.Value)
                        {
                            // Update files time and reload in case
                            // graphics already created.

                            texture.FileWriteTime = dt;
                            // Only this texture is released and loaded again; CreateGraphics still
                            // skips it when no shown stage uses it, leaving its Picture null.
                            this.ReleaseGraphics(
                                j);

                            this.CreateGraphics(
                                j);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Set current picture view for set number.
        /// </summary>
        public void SetStageIndex(
                int set_num,
                int num)
        {
            // The set index is checked, but num is stored as given; an out-of-range value stops
            // that set from advancing and drawing until it is set back in range.
            if (set_num < 0 ||
                set_num >= d_sets.Count)
            {
                Log2.LogStep("Bad set num: " + set_num.ToString());
                return;
            }

            // The stage runtime state is not reset, so the chosen stage continues from its current
            // animation values.
            d_sets[set_num].Playback.StageIndex = num;
            // The stage timer restarts, so the chosen stage runs its full cycle before the next
            // switch.
            d_sets[set_num].Playback.LastChangeTime = d_profile.Time;
        }

        /// <summary>
        /// Set drawing area.
        /// </summary>
        public void SetDrawArea(
            in Engine.Dimension dim)
        {
            // The draw area sets the viewport in drawSet and is what SaveToFile writes as the draw
            // area.
            this.d_dim = dim;
        }

        public void SetDrawAreaXYWH(
                float x,
                float y,
                float w,
                float h)
        {
            // Same as SetDrawArea with the four values given separately.
            this.d_dim = new Engine.Dimension(
                    x,
                    y,
                    w,
                    h);
        }

        public void SetColourMultiplier(
            float? multiply)
        {
            // Null turns the multiplier off; when set it scales the tint's colour channels after
            // the colour offset is applied.
            this.d_colour_multiply = multiply;
        }

        public void SetColourOffset(
            float? fade)
        {
            // Null turns the offset off; when set it is subtracted from the tint's colour channels
            // before the multiplier is applied.
            this.d_tint_fade = fade;
        }

        /// <summary>
        /// Draw every set.
        /// </summary>
        public void UpdateAllSets()
        {
            // Sets are drawn in list order, each with full alpha, so a later set is drawn after an
            // earlier one.
            for (int j = this.d_sets.Count, i = 0; i < j; i++)
            {
                this.drawSet(
                        i,
                        1.0f);
            }
        }

        /// <summary>
        /// Draw every set with alpha.
        /// </summary>
        public void UpdateAllSetsBy(
                float alpha)
        {
            // alpha is the starting multiplier for every set's stage alpha; for example 0.5 halves
            // each stage's opacity before its fades apply.
            for (int j = d_sets.Count, i = 0; i < j; i++)
            {
                this.drawSet(
                        i,
                        alpha);
            }
        }

        /// <summary>
        /// Draw set.
        /// </summary>
        private void drawSet(
            int set_num,
            float alpha = 1.0f)
        {
            // GetSet returns null both for a bad index and for a set without stages, so neither
            // draws.
            PictureSet set = this.GetSet(
                     set_num);

            if (set == null)
            {
                return;
            }

            // A stage index out of range draws nothing.
            if (d_sets[set_num].Playback.StageIndex < 0 ||
                d_sets[set_num].Playback.StageIndex >= set.Stages2.Count)
            {
                return;
            }

            SetPlayback playback = set.Playback;

            PictureTexture texture;
            TransitionSettings anim_main;
            TransitionState anim_main_state;
            RotationSettings anim_rot;
            RotationState anim_rot_state;
            AlphaSettings anim_alpha;
            AlphaState anim_alpha_state;
            ColourSettings anim_col;
            ColourState anim_col_state;
            TexCoordSettings anim_tc;
            TileTexCoords anim_tc_state;
            Texture tex1;

            PictureStage anim = set.Stages2[playback.StageIndex];

            StageState anim_total = set.Stages2[playback.StageIndex].State;

            // A stage without a texture draws nothing and changes no device state.
            if (anim.TextureIndex < 0)
            {
                return;
            }

            // Locks only count for later stages in multi-stage sets, the same rule
            // AdvanceAnimation uses.
            if (set.Stages2.Count > 1 &&
                playback.StageIndex > 0)// more than one stage.
            {
                if (anim.LockAlpha)
                {
                    anim_alpha = set.Stages2[0].Alpha;
                }
                else
                {
                    anim_alpha = anim.Alpha;
                }

                if (anim.LockColour)
                {
                    anim_col = set.Stages2[0].Colour;
                }
                else
                {
                    anim_col = anim.Colour;
                }
            }
            else
            {
                anim_alpha = anim.Alpha;
                anim_col = anim.Colour;
            }

            // A hidden stage draws nothing; a later stage with an alpha lock follows the first
            // stage's show flag.
            if (!anim_alpha.Show2)
            {
                return;
            }

            // The remaining settings and states are chosen by the same lock rules, so drawing uses
            // the state AdvanceAnimation updated.
            if (set.Stages2.Count > 1 &&
                playback.StageIndex > 0)// more than one stage.
            {
                if (anim.LockTransition)
                {
                    anim_main = set.Stages2[0].Transition;
                    anim_main_state = set.Stages2[0].State.Transition;
                }
                else
                {
                    anim_main = anim.Transition;
                    anim_main_state = anim_total.Transition;
                }

                if (anim.LockRotation)
                {
                    anim_rot = set.Stages2[0].Rotation;
                    anim_rot_state = set.Stages2[0].State.Rotation;
                }
                else
                {
                    anim_rot = anim.Rotation;
                    anim_rot_state = anim_total.Rotation;
                }

                if (anim.LockAlpha)
                {
                    anim_alpha_state = set.Stages2[0].State.Alpha;
                }
                else
                {
                    anim_alpha_state = anim_total.Alpha;
                }

                if (anim.LockColour)
                {
                    anim_col_state = set.Stages2[0].State.Colour;
                }
                else
                {
                    anim_col_state = anim_total.Colour;
                }

                if (anim.LockTexCoords)
                {
                    anim_tc = set.Stages2[0].TexCoords;
                    anim_tc_state = set.Stages2[0].State.TexCoords;
                }
                else
                {
                    anim_tc = anim.TexCoords;
                    anim_tc_state = anim_total.TexCoords;
                }
            }
            else
            {
                anim_main = anim.Transition;
                anim_main_state = anim_total.Transition;

                anim_rot = anim.Rotation;
                anim_rot_state = anim_total.Rotation;

                anim_alpha_state = anim_total.Alpha;

                anim_col_state = anim_total.Colour;

                anim_tc = anim.TexCoords;
                anim_tc_state = anim_total.TexCoords;
            }

            // A texture removed from the list or not yet created by CreateGraphics makes the stage
            // draw nothing.
            texture = this.GetTexture(anim.TextureIndex);
            if (texture == null ||
                texture.Picture == null)
            {
                return;
            }

            tex1 = texture.Picture;

            // Area.

            Engine.Dimension? dim = null;

            // Moving kinds draw the computed current area and fixed ones draw MainArea2; either
            // way an area with zero or negative width or height leaves no area and nothing is
            // drawn.
            if (anim_main.Kind > TransitionKind.None)
            {
                if (anim_main_state.CurrentArea.W > 0.0f &&
                    anim_main_state.CurrentArea.H > 0.0f)
                {
                    dim = anim_main_state.CurrentArea;
                }
            }
            else if (anim_main.MainArea2.W > 0.0f &&
                     anim_main.MainArea2.H > 0.0f)
            {
                dim = anim_main.MainArea2;
            }

            // Fades apply only in sets with more than one stage, timed from the stage's change
            // time with the current timing column.
            double ms;
            double ms_comp;
            double time_check;
            if (set.Stages2.Count > 1)
            {
                // Fade in/out times.

                if (anim_alpha_state.FirstTimes[playback.CycleIndex] > 0.0)
                {
                    // During the fade-in the alpha grows linearly; for example FirstTime 1, change
                    // time 10 and Time 10.25 give ms 11 and multiply alpha by 0.25.
                    ms = playback.LastChangeTime + anim_alpha_state.FirstTimes[playback.CycleIndex];
                    if (d_profile.Time < ms)
                    {
                        alpha *= 1.0f - (float)((ms - d_profile.Time) / anim_alpha_state.FirstTimes[playback.CycleIndex]);
                    }
                }
                if (anim_alpha_state.SecondTimes[playback.CycleIndex] > 0.0)
                {
                    // The fade-out starts at change time plus cycle minus FourthTime minus
                    // SecondTime; for example 10 plus 5.5 minus 0.5 minus 1 gives 14, and at Time
                    // 14.5 alpha is multiplied by 0.5.
                    ms_comp = playback.LastChangeTime + anim_alpha_state.CycleLengths[playback.CycleIndex] - anim_alpha_state.FourthTimes[playback.CycleIndex] - anim_alpha_state.SecondTimes[playback.CycleIndex];
                    if (d_profile.Time >= ms_comp)
                    {
                        alpha *= 1.0f - (float)((d_profile.Time - ms_comp) / anim_alpha_state.SecondTimes[playback.CycleIndex]);
                    }
                }
                if (anim_alpha_state.FourthTimes[playback.CycleIndex] > 0.0)
                {
                    // Throughout the last FourthTime of the cycle, here from 15 to 15.5, alpha is
                    // zero, giving a blank gap before AdvanceAnimation switches stage.
                    time_check = playback.LastChangeTime + anim_alpha_state.CycleLengths[playback.CycleIndex] - anim_alpha_state.FourthTimes[playback.CycleIndex];
                    if (d_profile.Time >= time_check)
                    {
                        alpha = 0.0f;
                    }
                }
            }

            // The tint starts white, so with no colours set only its alpha changes.
            Engine.ColourRGBA tint = (Engine.ColourRGBA)Engine.Colour.White;

            // Alpha.

            if (alpha == 1.0f)  // no adjust
            {
                // Throbbing stages use the animated alpha value, others the fixed Level.
                if (anim_alpha.ThrobOn)
                {
                    tint.A = anim_alpha_state.AlphaValue;
                }
                else
                {
                    tint.A = anim_alpha.Level;
                }
            }
            else
            {
                // Alpha adjust.

                if (anim_alpha.ThrobOn)
                {
                    // The fade-adjusted alpha scales the throb value or the fixed level.
                    tint.A = anim_alpha_state.AlphaValue * alpha;
                }
                else
                {
                    tint.A = anim_alpha.Level * alpha;
                }
            }

            // Colour.

            if (anim_col.ColourCount > 0)
            {
                // One colour tints with that colour, and its alpha multiplies the stage alpha; for
                // example alpha 0.5 and colour alpha 0.8 give 0.4.
                if (anim_col.ColourCount == 1)  // 1 col.
                {
                    tint.Set(
                            anim_col.Colour1.R,
                            anim_col.Colour1.G,
                            anim_col.Colour1.B,
                            tint.A * anim_col.Colour1.A);
                }
                else if (anim_col.ColourCount >= 2)  // 2 or 3 cols.
                {
                    // Two or three colours tint with the blended colour AdvanceAnimation computed.
                    tint.Set(
                            anim_col_state.CurrentColour.R,
                            anim_col_state.CurrentColour.G,
                            anim_col_state.CurrentColour.B,
                            tint.A * anim_col_state.CurrentColour.A);
                }
            }

            // Fade.
            if (d_tint_fade.HasValue)
            {
                // The offset is subtracted first and the multiplier applied second; for example a
                // red of 1.0 with offset 0.2 and multiplier 0.5 ends at 0.4.
                tint.R -= d_tint_fade.Value;
                tint.G -= d_tint_fade.Value;
                tint.B -= d_tint_fade.Value;

                tint.Clamp();
            }

            if (d_colour_multiply.HasValue)
            {
                tint.R *= d_colour_multiply.Value;
                tint.G *= d_colour_multiply.Value;
                tint.B *= d_colour_multiply.Value;

                tint.Clamp();
            }

            // Set tint colour and alpha.

            tex1.SetTint(in tint);

            // Set blending.

            if (anim_alpha.BlendType > 0)
            {
                // Blend types 1 to 19 select a blend state, 20 only logs, and any higher value
                // selects the default state; 0 or below leaves the device's blend mode untouched.
                switch (anim_alpha.BlendType)
                {
                    case 1: d_profile.Graphics.SetBlendMode(BlendModes.BlendMode.d_blendStateTransparent); break;
                    case 2: d_profile.Graphics.SetBlendMode(BlendModes.BlendMode.d_blendStateAdd); break;
                    case 3: d_profile.Graphics.SetBlendMode(BlendModes.BlendMode.d_blendStateMaxAB); break;
                    case 4: d_profile.Graphics.SetBlendMode(BlendModes.BlendMode.d_blendStateMinAB); break;
                    case 5: d_profile.Graphics.SetBlendMode(BlendModes.BlendMode.d_blendStateAlphaDestZero); break;
                    case 6: d_profile.Graphics.SetBlendMode(BlendModes.BlendMode.d_blendStateAlphaOne); break;
                    case 7: d_profile.Graphics.SetBlendMode(BlendModes.BlendMode.d_blendStateMaxAB_Add); break;
                    case 8: d_profile.Graphics.SetBlendMode(BlendModes.BlendMode.d_blendStateMaxFab); break;
                    case 9: d_profile.Graphics.SetBlendMode(BlendModes.BlendMode.d_blendStateMinFab); break;
                    case 10: d_profile.Graphics.SetBlendMode(BlendModes.BlendMode.d_blendStateFade); break;
                    case 11: d_profile.Graphics.SetBlendMode(BlendModes.BlendMode.d_blendStateAlphaMaxAB); break;
                    case 12: d_profile.Graphics.SetBlendMode(BlendModes.BlendMode.d_blendStateMaxFabAlphaDestZero); break;
                    case 13: d_profile.Graphics.SetBlendMode(BlendModes.BlendMode.d_blendStateMinFabAlphaDestZero); break;
                    case 14: d_profile.Graphics.SetBlendMode(BlendModes.BlendMode.d_blendStateAlphaMaxFab); break;
                    case 15: d_profile.Graphics.SetBlendMode(BlendModes.BlendMode.d_blendStateAlphaMinFab); break;
                    case 16: d_profile.Graphics.SetBlendMode(BlendModes.BlendMode.d_blendStateAlphaAdd); break;
                    case 17: d_profile.Graphics.SetBlendMode(BlendModes.BlendMode.d_blendStateAlphaMaxFabAlphaDestZero); break;
                    case 18: d_profile.Graphics.SetBlendMode(BlendModes.BlendMode.d_blendStateAlphaMinFabAlphaDestZero); break;
                    case 19: d_profile.Graphics.SetBlendMode(BlendModes.BlendMode.d_blendStateAlphaFade); break;
                    case 20: Log2.LogStep("Invalid blend num"); break;
                    default: d_profile.Graphics.SetBlendMode(BlendModes.BlendMode.d_blendStateDefault); break;
                }
            }

            // Without an area the blend mode set above is undone and nothing is drawn; otherwise
            // the area is mapped from 0..1 to -1..1 below, so X 0.25 and W 0.5 become -0.5 and
            // 1.0, and 0,0,1,1 becomes -1,-1,2,2.
            if (!dim.HasValue)
            {
                Log2.LogStep("No pos.");
                if (anim_alpha.BlendType > 0)
                {
                    d_profile.Graphics.ResetBlendMode();
                }
                return;
            }

            // Convert dim to the -1 to 1 range.

            dim = new Engine.Dimension(
                    (dim.Value.X * 2.0f) - 1.0f,
                    (dim.Value.Y * 2.0f) - 1.0f,
                    dim.Value.W * 2.0f,
                    dim.Value.H * 2.0f);

            // The viewport handling below depends on whether the graphics are drawing at full
            // size.
            bool full_size = d_profile.Graphics.IsFullSize();

            Microsoft.Xna.Framework.Graphics.Viewport? view_save = null;

            // The current viewport is saved so it can be restored after this set is drawn.
            if (!full_size)
            {
                view_save = d_profile.Graphics.GetViewport();
            }

            // Replace the viewport.

            float renderScaleX;
            float renderScaleY;
            float areaW;
            float areaH;

            if (full_size)
            {
                // At full size the device scales the draw area into a viewport itself.
                d_profile.Graphics.SetScaledViewport(in d_dim);
            }
            else
            {
                // Otherwise the draw area is scaled by the screen scale and then by the saved
                // viewport's size relative to the screen; for example X 100 with scale 1.5 gives
                // 150, and a viewport 960 wide on a 1920 wide screen halves that to an offset of
                // 75.
                renderScaleX = d_dim.X * d_profile.Screen.Scale.X;
                renderScaleY = d_dim.Y * d_profile.Screen.Scale.Y;

                areaW = d_dim.W * d_profile.Screen.Scale.X;
                areaH = d_dim.H * d_profile.Screen.Scale.Y;

                Microsoft.Xna.Framework.Graphics.Viewport old_view = view_save.Value;

                // The ratio of the current viewport to the screen size converts screen-scaled
                // positions into the current viewport's pixels.
                float scaleX = (float)old_view.Width / (float)d_profile.Screen.GetSize().W;

                float scaleY = (float)old_view.Height / (float)d_profile.Screen.GetSize().H;

                Engine.Dimension new_viewport_area = new Engine.Dimension(
                    old_view.X + (renderScaleX * scaleX),
                    old_view.Y + (renderScaleY * scaleY),
                    areaW * scaleX,
                    areaH * scaleY);

                // The set is drawn inside this sub-viewport of the saved one.
                d_profile.Graphics.SetViewport(in new_viewport_area);
            }

            // Now do draw.

            float halfW = dim.Value.W / 2.0f;
            // Half sizes place the quad's centre at the middle of the area.
            float halfH = dim.Value.H / 2.0f;

            // The quad's centre moves to the area's centre, with Y negated so a larger Y moves
            // down.
            Microsoft.Xna.Framework.Matrix matrix = Microsoft.Xna.Framework.Matrix.CreateTranslation(
                                                        dim.Value.X + halfW,
                                                        -(dim.Value.Y + halfH),  // Swap y dir top-left to bottom-left.
                                                        0.0f);

            // Scaling the unit quad by W and H makes it fill the area.
            Microsoft.Xna.Framework.Matrix scale = Microsoft.Xna.Framework.Matrix.CreateScale(
                                                       dim.Value.W,
                                                       dim.Value.H,
                                                       1.0f);

            // Rotation is combined before the translation, so the quad turns about its own centre.
            if (anim_rot.Enabled)
            {
                // Convert degrees to radians.

                matrix = Microsoft.Xna.Framework.Matrix.Multiply(Microsoft.Xna.Framework.Matrix.CreateRotationZ(
                                                                     (-anim_rot_state.Angle) * (float)(Math.PI / 180.0)), matrix);
            }

            // With XNA's row-vector matrices a vertex goes through scale, then rotation, then
            // translation.
            matrix = Microsoft.Xna.Framework.Matrix.Multiply(
                        scale,
                        matrix);

            // The world matrix and states are set inside this begin and end pair and reset right
            // after it.
            d_profile.Graphics.BeginDraw();

            d_profile.Graphics.SetWorldMatrix(ref matrix);

            d_profile.Graphics.SetStates(false, false);

            // Draw the frame.

            if (anim_tc.TileCountX == 0 &&
                anim_tc.TileCountY == 0)
            {
                // One quad over the unit square from -0.5 to 0.5, which the world matrix stretches
                // over the area.
                tex1.SetTexCoords(
                        in anim_tc_state.BaseCoords,
                        false);
                tex1.SetArea(-0.5f, -0.5f, 1.0f, 1.0f);
                tex1.Draw();
            }
            else if (anim_tc.TileCountX == 1 &&
                     anim_tc.TileCountY == 0)
            {
                // Tile X.

                tex1.SetTexCoords(
                        in anim_tc_state.Tile1Coords,
                        false);
                // Two side-by-side halves, the right one using Tile2Coords, whose U runs
                // backwards, so it mirrors the left half.
                tex1.SetArea(-0.5f, -0.5f, 0.5f, 1.0f);
                tex1.Draw();
                tex1.SetTexCoords(
                        in anim_tc_state.Tile2Coords,
                        false);
                tex1.SetArea(0.0f, -0.5f, 0.5f, 1.0f);
                tex1.Draw();
            }
            else if (anim_tc.TileCountX == 0 &&
                     anim_tc.TileCountY == 1)
            {
                // Tile Y.

                tex1.SetTexCoords(
                        in anim_tc_state.Tile3Coords,
                        false);
                // Two stacked halves, the second one using Tile4Coords, whose V runs backwards, so
                // it mirrors the first.
                tex1.SetArea(-0.5f, -0.5f, 1.0f, 0.5f);
                tex1.Draw();
                tex1.SetTexCoords(
                        in anim_tc_state.Tile4Coords,
                        false);
                tex1.SetArea(-0.5f, 0.0f, 1.0f, 0.5f);
                tex1.Draw();
            }
            else if (anim_tc.TileCountX == 1 &&
                     anim_tc.TileCountY == 1)
            {
                // Tile X and Y.

                tex1.SetTexCoords(
                        in anim_tc_state.Tile5Coords,
                        false);
                // Four quarters with plain, U-mirrored, V-mirrored and doubly mirrored
                // coordinates.
                tex1.SetArea(-0.5f, -0.5f, 0.5f, 0.5f);
                tex1.Draw();
                tex1.SetTexCoords(
                        in anim_tc_state.Tile6Coords,
                        false);
                tex1.SetArea(0.0f, -0.5f, 0.5f, 0.5f);
                tex1.Draw();
                tex1.SetTexCoords(
                        in anim_tc_state.Tile7Coords,
                        false);
                tex1.SetArea(-0.5f, 0.0f, 0.5f, 0.5f);
                tex1.Draw();
                tex1.SetTexCoords(
                        in anim_tc_state.Tile8Coords,
                        false);
                tex1.SetArea(0.0f, 0.0f, 0.5f, 0.5f);
                tex1.Draw();
            }

            // Tile counts other than the four 0/1 pairs draw nothing between begin and end.
            d_profile.Graphics.EndDraw();

            // Draw restore.

            d_profile.Graphics.ResetWorldMatrix();

            // The viewport goes back to what it was before this set, matching how it was replaced.
            if (full_size)
            {
                d_profile.Graphics.RestoreFullViewport();
            }
            else
            {
                Microsoft.Xna.Framework.Graphics.Viewport restore_view = view_save.Value;
                d_profile.Graphics.SetViewport(in restore_view);
            }

            // The blend mode is reset only when this draw set one.
            if (anim_alpha.BlendType > 0)
            {
                d_profile.Graphics.ResetBlendMode();
            }
        }

        public void ShowDebugInfo(
            int set_num = -1,
            sbyte type_check = -1)
        {
            Log2.LogNoteW(null);
        }

        /// <summary>
        /// Free all graphics and set to not created,
        /// and also free the textures and pictures data.
        /// </summary>
        public void ReleaseAll()
        {
            // Graphics are destroyed first, while the texture list still refers to them.
            this.ReleaseGraphics(-1);

            this.ClearAll();

            // Forgetting the base path makes later relative texture paths fall back to their own
            // directory or bare name.
            d_curr_path = null;
        }

        // Destructor.
        ~PictureSetManager()
        {
            // The finalizer runs ReleaseAll, releasing graphics and clearing both lists.
            this.ReleaseAll();
        }

        /// <summary>
        /// Class that has the path to a graphics file.
        /// </summary>
        public class PictureTexture
        {
            /// <summary>
            /// Empty means the base path or the bare name is used when the file is resolved.
            /// </summary>
            public string Directory;
            public string FileName;
            /// <summary>
            /// Null until CreateGraphics loads this texture and again after ReleaseGraphics.
            /// </summary>
            public Texture Picture;
            /// <summary>
            /// Baseline write time for auto_check; null means the file is never checked.
            /// </summary>
            public DateTime? FileWriteTime;
        }

        /// <summary>
        /// Movement of animation on area.
        /// </summary>
        public class TransitionState
        {
            /// <summary>
            /// Kept between 0 and 1 by AdvanceAnimation for Loop, PingPong and Sine and used as the
            /// lerp weight in tweenMain.
            /// </summary>
            public float Progress;
            /// <summary>
            /// 1 moves forward and -1 backward for PingPong and Sine.
            /// </summary>
            public sbyte Direction;
            /// <summary>
            /// The area drawSet draws for kinds other than None.
            /// </summary>
            public Engine.Dimension CurrentArea;
            /// <summary>
            /// Top-left position used by Random transitions, picked inside the random area.
            /// </summary>
            public Microsoft.Xna.Framework.Vector2 CurrentOffset;
        }

        /// <summary>
        /// Rotation movement of animation on area.
        /// </summary>
        public class RotationState
        {
            /// <summary>
            /// Degrees; drawSet negates it and converts to radians.
            /// </summary>
            public float Angle;
            /// <summary>
            /// Swing position used by the sine modes; it can overshoot 0 and 1 briefly before the
            /// direction flips.
            /// </summary>
            public float Phase;
            /// <summary>
            /// 1 swings forward and -1 backward in modes 3 and above.
            /// </summary>
            public sbyte Direction;
        }

        /// <summary>
        /// Alpha animation on area.
        /// </summary>
        public class AlphaState
        {
            /// <summary>
            /// Throb alpha computed by AdvanceAnimation; drawSet uses it instead of Level when
            /// throb is on.
            /// </summary>
            public float AlphaValue;
            public float ThrobPhase;
            /// <summary>
            /// Two timing columns indexed by the set's CycleIndex: column 0 holds the raw times and
            /// column 1 the capped ones from ApplyAlphaSettings.
            /// </summary>
            public float[] CycleLengths = new float[2];
            public float[] FirstTimes = new float[2];
            public float[] SecondTimes = new float[2];
            public float[] ThirdTimes = new float[2];
            public float[] FourthTimes = new float[2];
        }

        /// <summary>
        /// Colour animation on area.
        /// </summary>
        public class ColourState
        {
            /// <summary>
            /// Lerp weight for the current colour pair.
            /// </summary>
            public float BlendProgress;
            /// <summary>
            /// Running value the cycle helper advances and reports wraps from.
            /// </summary>
            public float BlendAccumulator;
            /// <summary>
            /// Which colour pair is blending; wraps back to 0 at ColourCount.
            /// </summary>
            public sbyte ColourIndex;
            /// <summary>
            /// Blended and clamped tint colour drawSet uses with two or more colours.
            /// </summary>
            public Engine.ColourRGBA CurrentColour;
        }

        /// <summary>
        /// Texture coords used for drawing the tiles.
        /// </summary>
        public class TileTexCoords
        {
            /// <summary>
            /// Coordinates for the single-quad draw and the source for all mirrored tiles.
            /// </summary>
            public Engine.TexCoords BaseCoords;
            public Engine.TexCoords Tile1Coords;
            public Engine.TexCoords Tile2Coords;
            public Engine.TexCoords Tile3Coords;
            public Engine.TexCoords Tile4Coords;
            public Engine.TexCoords Tile5Coords;
            public Engine.TexCoords Tile6Coords;
            public Engine.TexCoords Tile7Coords;
            public Engine.TexCoords Tile8Coords;

            /// <summary>
            /// Builds the eight tile rectangles from the base start and the repeat; for example
            /// base 0,0,1,1 with repeat 1,1 gives Tile1 0,0,1,1, Tile2 1,0,0,1 mirrored in U, Tile4
            /// 0,1,1,0 mirrored in V and Tile8 1,1,0,0 mirrored in both.
            /// </summary>
            public void BuildTileCoords(
                in Microsoft.Xna.Framework.Vector2 manualTile)
            {
                this.Tile1Coords = new Engine.TexCoords(
                        this.BaseCoords.TU1,
                        this.BaseCoords.TV1,
                        this.BaseCoords.TU1 + manualTile.X,
                        this.BaseCoords.TV2);
                this.Tile2Coords = new Engine.TexCoords(
                        this.BaseCoords.TU1 + manualTile.X,
                        this.BaseCoords.TV1,
                        this.BaseCoords.TU1,
                        this.BaseCoords.TV2);
                this.Tile3Coords = new Engine.TexCoords(
                        this.BaseCoords.TU1,
                        this.BaseCoords.TV1,
                        this.BaseCoords.TU2,
                        this.BaseCoords.TV1 + manualTile.Y);
                this.Tile4Coords = new Engine.TexCoords(
                        this.BaseCoords.TU1,
                        this.BaseCoords.TV1 + manualTile.Y,
                        this.BaseCoords.TU2,
                        this.BaseCoords.TV1);
                this.Tile5Coords = new Engine.TexCoords(
                        this.BaseCoords.TU1,
                        this.BaseCoords.TV1,
                        this.BaseCoords.TU1 + manualTile.X,
                        this.BaseCoords.TV2);
                this.Tile6Coords = new Engine.TexCoords(
                        this.BaseCoords.TU1 + manualTile.X,
                        this.BaseCoords.TV1,
                        this.BaseCoords.TU1,
                        this.BaseCoords.TV2);
                this.Tile7Coords = new Engine.TexCoords(
                        this.BaseCoords.TU1,
                        this.BaseCoords.TV1 + manualTile.Y,
                        this.BaseCoords.TU2,
                        this.BaseCoords.TV1);
                this.Tile8Coords = new Engine.TexCoords(
                        this.BaseCoords.TU1 + manualTile.X,
                        this.BaseCoords.TV1 + manualTile.Y,
                        this.BaseCoords.TU1,
                        this.BaseCoords.TV1);
            }
        }

        /// <summary>
        /// One per stage; a later stage with a lock uses the first stage's state in place of its
        /// own for that part.
        /// </summary>
        public class StageState
        {
            // Runtime animation state.

            public TransitionState Transition = new TransitionState();
            /// <summary>
            /// Each part is created up front, so stages can be animated without null checks.
            /// </summary>
            public RotationState Rotation = new RotationState();
            public AlphaState Alpha = new AlphaState();
            public ColourState Colour = new ColourState();
            public TileTexCoords TexCoords = new TileTexCoords();
        }

        /// <summary>
        /// Movement of animation on area.
        /// </summary>
        public class TransitionSettings
        {
            /// <summary>
            /// Start area, also drawn as is when the kind is None.
            /// </summary>
            public Engine.Dimension MainArea2;
            /// <summary>
            /// Stored in files as a signed byte, so its numeric value is what files keep.
            /// </summary>
            public TransitionKind Kind;
            /// <summary>
            /// The rate is SpeedX times SpeedY, so either one at 0 stops the movement.
            /// </summary>
            public float SpeedX;
            public float SpeedY;
            /// <summary>
            /// Target area lerped towards as progress or the alpha value rises.
            /// </summary>
            public Engine.Dimension EndArea;
            /// <summary>
            /// Bounds the random offset so a MainArea2-sized area stays inside it.
            /// </summary>
            public Engine.Dimension RandomArea;
        }

        /// <summary>
        /// Rotation movement of animation on area.
        /// </summary>
        public class RotationSettings
        {
            /// <summary>
            /// When false the angle is neither advanced nor applied when drawing.
            /// </summary>
            public bool Enabled;
            /// <summary>
            /// 1 and 2 spin, 3 swings linearly, higher values swing with a sine curve, 0 or below
            /// holds the start angle.
            /// </summary>
            public sbyte Mode;
            public float StartAngle;
            public float EndAngle;
            /// <summary>
            /// The rate is RotationSpeed times SpeedMultiplier times the frame step.
            /// </summary>
            public float RotationSpeed;
            public float SpeedMultiplier;
        }

        // Alpha animation on area.

        public class AlphaSettings
        {
            /// <summary>
            /// Hidden stages are neither drawn nor loaded by CreateGraphics.
            /// </summary>
            public bool Show2;
            /// <summary>
            /// Fade-in time at the start of a stage; together with the other three times it makes
            /// up the stage's cycle length.
            /// </summary>
            public float FirstTime;
            /// <summary>
            /// Fade-out time that ends FourthTime before the cycle ends.
            /// </summary>
            public float SecondTime;
            /// <summary>
            /// Full-alpha time between fade-in and fade-out; it only adds to the cycle length.
            /// </summary>
            public float ThirdTime;
            /// <summary>
            /// Blank time at the end of the cycle, drawn at alpha zero.
            /// </summary>
            public float FourthTime;
            public float Level;
            /// <summary>
            /// 0 leaves the blend mode alone; other values pick a mode in drawSet.
            /// </summary>
            public sbyte BlendType;
            public bool ThrobOn;
            /// <summary>
            /// The lowest alpha the throb reaches; Level is the highest.
            /// </summary>
            public float ThrobMinLevel;
            public float ThrobSpeed;
            public float ThrobMultiplier;
        }

        // Colour animation on area.

        public class ColourSettings
        {
            /// <summary>
            /// 0 leaves the tint white, 1 uses Colour1, 2 or 3 cycle through the colours.
            /// </summary>
            public sbyte ColourCount;
            /// <summary>
            /// Colours cycle only when this is above 0.
            /// </summary>
            public float TransSpeed;
            public sbyte TransType2;
            public Engine.ColourRGBA Colour1;
            public Engine.ColourRGBA Colour2;
            public Engine.ColourRGBA Colour3;
        }

        // Texture/uv coord animation on area.

        public class TexCoordSettings
        {
            public Engine.TexCoords FullCoords;
            /// <summary>
            /// True uses 0 to ManualTile as the base coordinates, false the stored TileCoords.
            /// </summary>
            public bool UseDefault;
            public Engine.TexCoords TileCoords;
            /// <summary>
            /// Repeat count per axis, also scaling scroll speed and mirrored tile widths.
            /// </summary>
            public Microsoft.Xna.Framework.Vector2 ManualTile;
            /// <summary>
            /// With TileCountY, 0 and 1 select the one-, two- or four-quad layouts drawSet knows.
            /// </summary>
            public sbyte TileCountX;
            public sbyte TileCountY;
            public bool Move;
            /// <summary>
            /// Scroll speed per axis, applied only when Move is true.
            /// </summary>
            public Microsoft.Xna.Framework.Vector2 TileSpeed;
        }

        /// <summary>
        /// A picture stage: the texture to draw and how it is animated.
        /// </summary>
        public class PictureStage
        {
            /// <summary>
            /// Must equal d_type_check_is_stage for IsValidStage to accept the stage.
            /// </summary>
            public sbyte Check;

            /// <summary>
            /// Texture number, -1 means no texture.
            /// </summary>
            public int TextureIndex;

            /// <summary>
            /// Item locks. A locked item uses the values of the first stage.
            /// </summary>
            public bool LockTransition;
            /// <summary>
            /// A locked rotation uses the first stage's rotation settings and state.
            /// </summary>
            public bool LockRotation;
            /// <summary>
            /// A locked alpha also takes the first stage's timing for stage switches and its show
            /// flag.
            /// </summary>
            public bool LockAlpha;
            /// <summary>
            /// A locked colour uses the first stage's colours and blend state.
            /// </summary>
            public bool LockColour;
            /// <summary>
            /// Locked texture coordinates use the first stage's settings and state.
            /// </summary>
            public bool LockTexCoords;

            /// <summary>
            /// Movement of stage on area.
            /// </summary>
            public TransitionSettings Transition = new TransitionSettings();

            /// <summary>
            /// Rotation movement of stage on area.
            /// </summary>
            public RotationSettings Rotation = new RotationSettings();

            /// <summary>
            /// Stage alpha animation on area.
            /// </summary>
            public AlphaSettings Alpha = new AlphaSettings();

            /// <summary>
            /// Colour animation on area.
            /// </summary>
            public ColourSettings Colour = new ColourSettings();

            /// <summary>
            /// Texture/uv coord animation on area.
            /// </summary>
            public TexCoordSettings TexCoords = new TexCoordSettings();

            /// <summary>
            /// Runtime animation.
            /// </summary>
            public StageState State = new StageState();
        }

        /// <summary>
        /// Set view data class.
        ///
        /// View start time and current stage number.
        /// </summary>
        public class SetPlayback
        {
            /// <summary>
            /// Index into the set's Stages2; values out of range stop the set from advancing and
            /// drawing.
            /// </summary>
            public int StageIndex;
            /// <summary>
            /// Profile time when the current stage started; fades and switches are measured from
            /// it.
            /// </summary>
            public double LastChangeTime;
            /// <summary>
            /// Picks column 0 or 1 of the alpha timing arrays, so it must stay 0 or 1.
            /// </summary>
            public sbyte CycleIndex;
        }

        /// <summary>
        /// A picture set contains a list of pictures drawn in sequence.
        /// </summary>
        public class PictureSet
        {
            /// <summary>
            /// Must equal d_type_check_is_set for IsValidSet to accept the set.
            /// </summary>
            public sbyte Check;

            /// <summary>
            /// Holds picture set name.
            /// </summary>
            public string Name2;

            /// <summary>
            /// List holds the stages.
            /// </summary>
            public List<PictureStage> Stages2 = new List<PictureStage>();

            /// <summary>
            /// Runtime playback, not saved to files.
            /// </summary>
            public SetPlayback Playback = new SetPlayback();
        }

        /// <summary>
        /// Top-level file data class.
        /// </summary>
        [Obfuscation]
        private class FileData
        {
            /// <summary>
            /// Newtonsoft.Json writes this under the key "Draw Area" as X, Y, W, H.
            /// </summary>
            [JsonProperty("Draw Area")]
            public float[] DrawArea;

            /// <summary>
            /// List holds textures (graphics file).
            /// </summary>
            public FileDataTexture[] Textures;

            /// <summary>
            /// Sets file data.
            /// </summary>
            public FilePictureSet[] Sets;

            /// <summary>
            /// Layers file data.
            /// </summary>
            public FilePictureSetStage[] Layers;
        }

        /// <summary>
        /// File data class for textures.
        /// </summary>
        [Obfuscation]
        private class FileDataTexture
        {
            /// <summary>
            /// Written as the list index; the loader relies on array order instead.
            /// </summary>
            public int Number;
            public string Path;
            public string Filename;
        }

        /// <summary>
        /// File data class for sets class.
        /// </summary>
        [Obfuscation]
        private class FilePictureSet
        {
            /// <summary>
            /// Empty names are replaced with "Set N" on load.
            /// </summary>
            public string Name;

            /// <summary>
            /// Stages of the set.
            /// </summary>
            public FilePictureSetStage[] Stages;
        }

        /// <summary>
        /// File data class for picture stage.
        /// </summary>
        [Obfuscation]
        private class FilePictureSetStage
        {
            /// <summary>
            /// Written as the stage's position; the loader relies on array order instead.
            /// </summary>
            public int Number;

            /// <summary>
            /// Texture number (graphics file).
            /// </summary>
            public int TexNum;

            /// <summary>
            /// Locks this picture's properties to the same values as the first picture.
            /// </summary>
            public sbyte[] Locks;

            /// <summary>
            /// Colour lock kept apart from the four other locks in Locks.
            /// </summary>
            [JsonProperty("Lock Col")]
            public sbyte LockCol;

            // Picture movement.

            [JsonProperty("Main Area")]
            public float[] MainArea;

            /// <summary>
            /// Cast to TransitionKind when loaded, so renumbering the enum changes what stored
            /// files mean.
            /// </summary>
            [JsonProperty("Trans Type")]
            public sbyte TransType;

            /// <summary>
            /// SpeedX then SpeedY; required when loading.
            /// </summary>
            [JsonProperty("Trans Speeds")]
            public float[] TransSpeeds;

            [JsonProperty("Trans End Area")]
            public float[] TransEndArea;

            [JsonProperty("Trans Random Area")]
            public float[] TransRandomArea;

            // Rotation.

            public sbyte[] RotFlags;
            /// <summary>
            /// Start angle, end angle, speed and multiplier; required when loading, as is RotFlags
            /// with the enabled flag and mode.
            /// </summary>
            public float[] RotValues;

            // Alpha.

            public sbyte Show;
            /// <summary>
            /// Alpha used when throb is off, and the throb's top level when it is on.
            /// </summary>
            [JsonProperty("Alpha Level")]
            public float AlphaLevel;

            [JsonProperty("Alpha Blend Type")]
            public sbyte AlphaBlendType;

            /// <summary>
            /// The four fade times in order; a missing array loads as all zero.
            /// </summary>
            [JsonProperty("Alpha Times")]
            public float[] AlphaTimes;

            [JsonProperty("Alpha Throb On")]
            public sbyte AlphaThrobOn;

            [JsonProperty("Alpha Throb Min Level")]
            public float AlphaThrobMinLevel;

            [JsonProperty("Alpha Throb Speed")]
            public float AlphaThrobSpeed;

            [JsonProperty("Alpha Throb Mult")]
            public float AlphaThrobMult;

            // Colour.

            [JsonProperty("Num Cols")]
            public sbyte NumCols;

            /// <summary>
            /// Each colour array needs exactly four values, R, G, B and A, otherwise the colour
            /// loads as white.
            /// </summary>
            [JsonProperty("Col 1")]
            public float[] Col1;

            [JsonProperty("Col 2")]
            public float[] Col2;

            [JsonProperty("Col 3")]
            public float[] Col3;

            [JsonProperty("Col Trans Speed")]
            public float ColTransSpeed;

            [JsonProperty("Col Trans Type")]
            public sbyte ColTransType;

            // Texture coords/animation.

            [JsonProperty("TC Default")]
            public sbyte TCDefault;

            /// <summary>
            /// Required four values U1, V1, U2, V2 for the stored tile coordinates.
            /// </summary>
            [JsonProperty("TC TC")]
            public float[] TCTC;

            /// <summary>
            /// Tile counts stored as floats and cast back to signed bytes; fewer than two values
            /// load as 0, 0.
            /// </summary>
            [JsonProperty("TC Tile Type")]
            public float[] TCTileType;

            /// <summary>
            /// Required repeat counts for X and Y.
            /// </summary>
            [JsonProperty("TC Tile")]
            public float[] TCManualTile;

            [JsonProperty("TC Move")]
            public sbyte TCMove;

            /// <summary>
            /// Required scroll speeds for X and Y.
            /// </summary>
            [JsonProperty("TC Speed")]
            public float[] TCSpeed;

            /// <summary>
            /// Read only for Layers entries; SaveToFile leaves it unset.
            /// </summary>
            public string Name;  // Layer name.
        }

        /// <summary>
        /// Comparisons such as Kind &gt; None depend on this order, and files store the numbers, so
        /// values are not to be renumbered.
        /// </summary>
        public enum TransitionKind
        {
            /// <summary>
            /// No movement; the stage is drawn at MainArea2.
            /// </summary>
            None = 0,
            /// <summary>
            /// Progress wraps from 1 back to 0, keeping the overshoot.
            /// </summary>
            Loop = 1,
            /// <summary>
            /// Progress bounces between 0 and 1 with a linear area lerp.
            /// </summary>
            PingPong = 2,
            /// <summary>
            /// Progress bounces like PingPong, but the area follows the two-period sine factor.
            /// </summary>
            Sine = 3,
            /// <summary>
            /// Size follows the alpha value and position a random offset renewed each throb wrap.
            /// </summary>
            Random = 4
        }

        /// <summary>
        /// Receives a directory, which can be null, and a file name; an empty result is treated as
        /// "no file" by get_full_path.
        /// </summary>
        public delegate string PathResolver(
            string url_dir,
            string url_filename);
    }  // class PictureSetManager.
} // namespace App.Widgets.
