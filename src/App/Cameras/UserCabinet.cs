using App.Core;
using System;
using ProtoBuf;
using Utilities;

namespace App.Cameras
{
  public class UserCabinet
  {
    private const int CabinetVersion = 100;
    private const string FileNameSuffix = "_Cabinet.dat";

    private readonly DisplayProfile game;
    private readonly EncryptedStore ioProfile;
    private readonly string cabinetDirectory;
    private readonly string name;
    private CabinetData cabinet;
    private static bool isClassInitialized;

#region external

    public UserCabinet(DisplayProfile game, EncryptedStore ioProfile, string cabinetDirectory, string name)
    {
      this.game = game;
      this.ioProfile = ioProfile;
      this.cabinetDirectory = cabinetDirectory;
      this.name = name;
      if(!isClassInitialized)
      {
        Log2.LogStep("Setup user manager first.");
      }
    }

    public string GetFilePath()
    {
      return BuildFilePath(game, cabinetDirectory, name);
    }

    public static string BuildFilePath(DisplayProfile game, string cabinetDirectory, string userName)
    {
      if(StringUtil.IsNullOrEmpty(cabinetDirectory))
      {
        return game.BuildUserDataFilename(userName + FileNameSuffix, false);
      }
      else
      {
        return cabinetDirectory + "/" + userName + FileNameSuffix;
      }
    }

    public bool Load()
    {
      if (FileStore.Exists(GetFilePath(), false) == false)
      {
        cabinet = null;
        return false;
      }

      cabinet = ioProfile.LoadObject<CabinetData>(GetFilePath());
      if (cabinet == null)
      {
        Log2.LogStep("Could not read data.");
        FileStore.Delete(GetFilePath(), true);
        return false;
      }

      if (!cabinet.Validate(name))
      {
        Log2.LogStep("Trophies are not ok.");
        FileStore.Delete(GetFilePath(), true);
        cabinet = null;
        return false;
      }

      return true;
    }

    public bool Save()
    {
      if (cabinet == null)
      {
        return false;
      }

      if (!cabinet.Validate(name))
      {
        return false;
      }

      if (!ioProfile.SaveObjectFile<CabinetData>(GetFilePath(), cabinet))
      {
        return false;
      }

       return true;
    }

    public bool IsValid()
    {
      return (cabinet != null) ? cabinet.Validate(name) : false;
    }

    public CabinetData GetData()
    {
      return cabinet;
    }

    public bool SetData(CabinetData tales)
    {
      if (tales == null)
      {
        Log2.LogNoteK(null);
        return false;
      }

      cabinet = new CabinetData(tales);
      return true;
    }

    public bool AddTrophy(Trophy trophy)
    {
      if (cabinet == null)
      {
        cabinet = new CabinetData()
        {
          Version = CabinetVersion,
          UserName = name,
          Trophies = null,
        };
      }

      if (ArrayUtil.IsNotNullOrEmpty(cabinet.Trophies, false))
      {
        Trophy[] sourceTrophies = cabinet.Trophies;
        cabinet.Trophies = new Trophy[sourceTrophies.Length + 1];
        for (int trophyIndex = 0; trophyIndex < sourceTrophies.Length; trophyIndex++)
        {
          cabinet.Trophies[trophyIndex] = new Trophy(sourceTrophies[trophyIndex]);
        }

        cabinet.Trophies[sourceTrophies.Length] = new Trophy(trophy);
      }
      else
      {
        cabinet.Trophies = new Trophy[] { new Trophy(trophy) };
      }

      return Save();
    }

    public static void Setup(DisplayProfile game, EncryptedStore ioProfile, FileSystem2 fileSystem)
    {
      if(game is null ||
         ioProfile == null ||
         fileSystem == null)
      {
        Log2.LogNoteD(null);
        return;
      }

      if(isClassInitialized)
      {
        Log2.LogNoteB(null);
      }

      fileSystem.AddOnChangeUser((string ownerName, string previousName, string newName) => OnUserChange(game, ioProfile, ownerName, previousName, newName));
      isClassInitialized = true;
    }

    #endregion external

    #region implementation

    private static void OnUserChange(DisplayProfile game, EncryptedStore ioProfile, string ownerName, string previousName, string name)
    {
      if(game is null ||
         ioProfile == null ||
         StringUtil.IsNullOrEmpty(ownerName) ||
         StringUtil.IsNullOrEmpty(previousName) ||
         StringUtil.IsNullOrEmpty(name))
      {
        Log2.LogNoteD(null);
        return;
      }

      //
      // Check if we need to move data.
      //
      string sourceFileName = BuildFilePath(game, ownerName, previousName);
      if(FileStore.Exists(sourceFileName, false) == false)
      {
        //
        // No existing data.
        //
        return;
      }

      CabinetData cabinet = ioProfile.LoadObject<CabinetData>(sourceFileName);
      if(cabinet == null)
      {
        return;
      }

      if(!cabinet.Validate(previousName))
      {
        return;
      }

      //
      // Change to new name.
      //
      cabinet.UserName = name;

      //
      // Check if destination file already exists.
      // Could happen in swap.
      //
      string destFileName = BuildFilePath(game, ownerName, name);
      if(FileStore.Exists(destFileName, false))
      {
        Log2.LogStep("Already have data for user '" + name + "'.");
        return;
      }

      //
      // Destination file does not exist, write new data.
      //
      if(ioProfile.SaveObjectFile<CabinetData>(destFileName, cabinet) == false)
      {
        return;
      }

      //
      // Write to destination worked, delete source data.
      //
      FileStore.Delete(sourceFileName, true);
    }

#endregion implementation

    [ProtoContract]
    public class CabinetData
    {
      [ProtoMember(1)]
      public int Version;

      [ProtoMember(2)]
      public string UserName;

      [ProtoMember(3)]
      public Trophy[] Trophies;
      public Trophy[] bTa { get => Trophies; set => Trophies = value; }

      public CabinetData()
      {
      }

      public CabinetData(CabinetData source)
      {
        if(source == null)
        {
          Log2.LogNoteD(null);
          return;
        }

        DataHelpers.CopyMembers<CabinetData>(this, source);
        if(source.Trophies != null)
        {
          Trophies = new Trophy[source.Trophies.Length];
          for(int trophyIndex = 0; trophyIndex < source.Trophies.Length; trophyIndex++)
          {
            Trophies[trophyIndex] = new Trophy(source.Trophies[trophyIndex]);
          }
        }
      }

      public bool Validate(string userName)
      {
        if(Version != CabinetVersion)
        {
          Log2.LogStep("Bad version: " + Version.ToString());
          return false;
        }

        if(StringUtil.IsNullOrEmpty(UserName))
        {
          Log2.LogStep("No user name.");
          return false;
        }

        if(!StringUtil.AreEqual(UserName, userName))
        {
          Log2.LogStep("Bad user name.");
          return false;
        }

        if(ArrayUtil.IsNullOrEmpty(Trophies, false))
        {
          Log2.LogStep("No trophies.");
          return false;
        }

        foreach(Trophy trophy in Trophies)
        {
          if(!trophy.IsValid())
          {
            return false;
          }
        }

        return true;
      }
    }

    [ProtoContract]
    public class Trophy
    {
      [ProtoMember(1)]
      public DateTime Date;

      [ProtoMember(2)]
      public TrophyRenderer.TrophyKind Kind;

      [ProtoMember(3)]
      public TrophyRenderer.TrophyTier Tier;

      [ProtoMember(4)]
      public string Title;

      [ProtoMember(5)]
      public string Label;

      public Trophy(Trophy source)
      {
        CopyFrom(source);
      }

      public Trophy()
      {
      }

      internal void CopyFrom(Trophy source)
      {
        if(source == null)
        {
          Log2.LogNoteD(null);
          return;
        }

        DataHelpers.CopyMembers<Trophy>(this, source);
      }

      public bool IsValid()
      {
        if(Date.Year < 2022)
        {
          Log2.LogStep("Bad date.");
          return false;
        }

        return true;
      }
    }
  }
}
