/*
 * Holds one player's single-player ladder, the two unlockable characters and achievement progress,
 * and stores them in a binary file under Unity's persistent data path. Load fills the object, or
 * builds defaults when no file exists. InitializeSinglePlayerProgress builds the opponent order,
 * and the Get and OnCurrentOpponentCompleted methods walk that order by the first entry not yet
 * marked defeated. SBJB2TECharacters.TOTAL_CHARACTERS serves as the "no character" value
 * throughout. Save and Load must keep the same field order, since the file holds only raw values
 * with no tags.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class SavedGame
{
    /// <summary>
    /// Full path of the save file, set in the constructor and used by both Save and Load.
    /// </summary>
    string SavedDataPath = string.Empty;

    public SavedGame()
    {
        // The two lists stay null until ResetProgress or ResetAll runs, so Load or
        // InitializeSinglePlayer has to come before Save or any progress method.
        SavedDataPath = Application.persistentDataPath + "/savedgame.dat";
        AchievementsProgress = new AchievementsProgress();
    }

    /// <summary>
    /// TOTAL_CHARACTERS here means no character has been chosen yet; IsSinglePlayerInitialized
    /// tests exactly that.
    /// </summary>
    public SBJB2TECharacters MySinglePlayerCharacter { get; set; }
    /// <summary>
    /// Ordered opponent ladder, where each pair is a character and whether it has been defeated.
    /// Order matters because every lookup goes by the first undefeated entry.
    /// </summary>
    public List<KeyValuePair<SBJB2TECharacters, bool>> SinglePlayerProgress { get; private set; }
    /// <summary>
    /// Pairs of character and unlocked flag. ResetAll seeds it with PAULO and TONY locked, and Load
    /// overwrites those slots by index.
    /// </summary>
    public List<KeyValuePair<SBJB2TECharacters, bool>> UnlockedCharacters;

    public AchievementsProgress AchievementsProgress { get; private set; }

    /// <summary>
    /// Clears the chosen character and the ladder but keeps UnlockedCharacters and
    /// AchievementsProgress, so a new run does not relock characters.
    /// </summary>
    public void ResetProgress()
    {
        MySinglePlayerCharacter = SBJB2TECharacters.TOTAL_CHARACTERS;
        SinglePlayerProgress = new List<KeyValuePair<SBJB2TECharacters, bool>>();
    }

    void ResetAll()
    {
        ResetProgress();

        // Only PAULO and TONY are tracked; IsCharacterUnlocked treats every other character as
        // unlocked.
        UnlockedCharacters = new List<KeyValuePair<SBJB2TECharacters, bool>>();        
        UnlockedCharacters.Add(new KeyValuePair<SBJB2TECharacters, bool>(SBJB2TECharacters.PAULO, false)); // Locked by default
        UnlockedCharacters.Add(new KeyValuePair<SBJB2TECharacters, bool>(SBJB2TECharacters.TONY, false));
    }

    /// <summary>
    /// Appends to SinglePlayerProgress rather than replacing it, so the list must already exist,
    /// normally emptied by ResetProgress. With the default argument the current
    /// MySinglePlayerCharacter is kept. The resulting order is the optional forced opponent, then
    /// the remaining characters in random order, then PAULO and TONY last.
    /// </summary>
    public void InitializeSinglePlayerProgress(SBJB2TECharacters _kSelectedCharacter = SBJB2TECharacters.TOTAL_CHARACTERS)
    {
        if (_kSelectedCharacter != SBJB2TECharacters.TOTAL_CHARACTERS)
        {
            MySinglePlayerCharacter = _kSelectedCharacter;
        }

        // Fill all available characters except the player character, TONY and PAULO
        List<SBJB2TECharacters> myValidCharacters = new List<SBJB2TECharacters>();
        // In the editor or beta builds a configured first opponent can be forced; TOTAL_CHARACTERS
        // means none is forced.
        SBJB2TECharacters ePredefinedOpponentChar = SBJB2TECharacters.TOTAL_CHARACTERS;
        if(GlobalManager.isLoaded && GlobalManager.Instance.IsEditorOrVersionBeta)
        {
            ePredefinedOpponentChar = GlobalManager.Instance.SinglePlayerFirstOpponentProgress;
        }
        // Example: with 8 characters before TOTAL_CHARACTERS and a player who is neither TONY nor
        // PAULO, 5 characters pass into the pool, or 4 if a forced opponent is also excluded.
        for (int i = 0; i < (int)SBJB2TECharacters.TOTAL_CHARACTERS; ++i)
        {
            SBJB2TECharacters eChar = (SBJB2TECharacters)i;

            // Skip invalid characters
            if (eChar == MySinglePlayerCharacter || eChar == SBJB2TECharacters.TONY || eChar == SBJB2TECharacters.PAULO)
            {
                continue;
            }

            // The forced opponent is kept out of the pool so it appears once, at the front.
            if (!SBJB2TECharacters.TOTAL_CHARACTERS.Equals(ePredefinedOpponentChar) && eChar == ePredefinedOpponentChar)
            {
                continue;
            }

            myValidCharacters.Add(eChar);
        }

        if (!SBJB2TECharacters.TOTAL_CHARACTERS.Equals(ePredefinedOpponentChar))
        {
            SinglePlayerProgress.Add(new KeyValuePair<SBJB2TECharacters, bool>(ePredefinedOpponentChar, false));
        }

        // The target size is what the list already holds plus the whole pool, so the loop ends
        // exactly when the pool is empty.
        int iRandomCharactersNr = SinglePlayerProgress.Count + myValidCharacters.Count;
        while (SinglePlayerProgress.Count < iRandomCharactersNr)
        {
            // Random.Range with int arguments excludes the upper bound, so the index is always
            // valid. Removing the picked entry makes this a shuffle without repeats.
            int iRandomSelectedCharacter = Random.Range(0, myValidCharacters.Count);
            SBJB2TECharacters eCharacter = myValidCharacters[iRandomSelectedCharacter];

            SinglePlayerProgress.Add(new KeyValuePair<SBJB2TECharacters, bool>(eCharacter, false));
            myValidCharacters.RemoveAt(iRandomSelectedCharacter);
        }
        
        // Add the last two characters 
        SinglePlayerProgress.Add(new KeyValuePair<SBJB2TECharacters, bool>(SBJB2TECharacters.PAULO, false));
        // TONY is the final opponent, and GetPreviousSinglePlayerOpponent returns this entry once
        // everything is defeated.
        SinglePlayerProgress.Add(new KeyValuePair<SBJB2TECharacters, bool>(SBJB2TECharacters.TONY, false));
    }

    /// <summary>
    /// Clears everything, including unlocks. MySinglePlayerCharacter ends as TOTAL_CHARACTERS, so a
    /// character still has to be chosen through InitializeSinglePlayerProgress.
    /// </summary>
    public void InitializeSinglePlayer()
    {
        ResetAll();
    }

    public bool IsSinglePlayerInitialized()
    {
        return MySinglePlayerCharacter != SBJB2TECharacters.TOTAL_CHARACTERS;
    }

    /// <summary>
    /// Returns the first undefeated ladder entry, or TOTAL_CHARACTERS when every entry is defeated
    /// or the list is empty. Example: flags [true, true, false, false] give the third character.
    /// </summary>
    public SBJB2TECharacters GetNextSinglePlayerOpponent()
    {
        SBJB2TECharacters eCharacter = SBJB2TECharacters.TOTAL_CHARACTERS;
        int i = 0;
        for (; i < SinglePlayerProgress.Count; ++i)
        {
            if (!SinglePlayerProgress[i].Value)
            {
                eCharacter = SinglePlayerProgress[i].Key;
                break;
            }
        }

        if (i == SinglePlayerProgress.Count)
        {
            Debug.Log("All opponents were defeated!");
        }

        return eCharacter;
    }

    /// <summary>
    /// Returns the entry just before the first undefeated one, which is the most recently beaten
    /// opponent. With nothing defeated it falls back to the player's own character, and with
    /// everything defeated it returns the last entry. Example: flags [true, false, false] give the
    /// first character.
    /// </summary>
    public SBJB2TECharacters GetPreviousSinglePlayerOpponent()
    {
        SBJB2TECharacters eCharacter = MySinglePlayerCharacter;
        int i = 0;
        for (; i < SinglePlayerProgress.Count; ++i)
        {
            if (!SinglePlayerProgress[i].Value)
            {
                if(i > 0)
                {
                    eCharacter = SinglePlayerProgress[i - 1].Key;
                }
                else
                {
                    Debug.Log("No opponents were defeated yet!");
                }
                break;
            }
        }

        if (i == SinglePlayerProgress.Count)
        {
            Debug.Log("All opponents were defeated!");
            eCharacter = SinglePlayerProgress[i-1].Key;
        }

        return eCharacter;
    }

    /// <summary>
    /// Marks the first undefeated entry as defeated, which advances GetNextSinglePlayerOpponent by
    /// one. It does nothing when all are defeated and does not save.
    /// </summary>
    public void OnCurrentOpponentCompleted()
    {
        for (int i = 0; i < SinglePlayerProgress.Count; ++i)
        {
            if (!SinglePlayerProgress[i].Value)
            {
                // KeyValuePair is immutable, so the entry is replaced by a new pair at the same
                // index.
                SinglePlayerProgress[i] = new KeyValuePair<SBJB2TECharacters, bool>(SinglePlayerProgress[i].Key, true); //true = defeated for 'i' index in list
                break;
            }
        }
    }

    /// <summary>
    /// Sets the unlocked flag on each matching entry and saves after each one. Characters not in
    /// the list are ignored, as is a call made before the list exists.
    /// </summary>
    public void UnlockCharacter(SBJB2TECharacters _character)
    {
        if (UnlockedCharacters == null)
        {
            return;
        }
        for (int i = 0; i < UnlockedCharacters.Count; ++i)
        {
            if (UnlockedCharacters[i].Key.Equals(_character))
            {
                UnlockedCharacters[i] = new KeyValuePair<SBJB2TECharacters, bool>(UnlockedCharacters[i].Key, true); //true = unlocked for 'i' index in list
                Save();
            }
        }
    }

    public bool IsCharacterUnlocked(SBJB2TECharacters _character)
    {
        // Only TONY and PAULO can be locked; any other value counts as unlocked without checking
        // the list.
        if (_character != SBJB2TECharacters.TONY && _character != SBJB2TECharacters.PAULO)
        {
            return true;
        }

        for (int i = 0; i < UnlockedCharacters.Count; ++i)
        {
            if (UnlockedCharacters[i].Key.Equals(_character))
            {
                return UnlockedCharacters[i].Value;
            }
        }

        return false;
    }

    // Save
    public void Save()
    {
        // The write order is: the chosen character as an int32; the ladder count, then an int32
        // character and a bool per entry; the unlocked list in the same layout; the two
        // achievement arrays, each as an int32 length followed by bools; and finally
        // NumberOfWonMatches. Load reads the same sequence, so any change here must be mirrored
        // there.
        try
        {
            // The using block disposes the writer and its stream even if a write throws.
            using (BinaryWriter writer = new BinaryWriter(File.OpenWrite(SavedDataPath)))
            {
                writer.Write((int)MySinglePlayerCharacter);

                // Single-player
                writer.Write(SinglePlayerProgress.Count);
                for (int i = 0; i < SinglePlayerProgress.Count; ++i)
                {
                    writer.Write((int)SinglePlayerProgress[i].Key);
                    writer.Write(SinglePlayerProgress[i].Value);
                }

                writer.Write(UnlockedCharacters.Count);
                for (int i = 0; i < UnlockedCharacters.Count; ++i)
                {
                    writer.Write((int)UnlockedCharacters[i].Key);
                    writer.Write(UnlockedCharacters[i].Value);
                }

                // Achievements
                writer.Write(this.AchievementsProgress.CompletedCharacters.Length);
                for (int i = 0; i < this.AchievementsProgress.CompletedCharacters.Length; ++i)
                {
                    writer.Write(this.AchievementsProgress.CompletedCharacters[i]);
                }
                writer.Write(this.AchievementsProgress.CompletedCountries.Length);
                for (int i = 0; i < this.AchievementsProgress.CompletedCountries.Length; ++i)
                {
                    writer.Write(this.AchievementsProgress.CompletedCountries[i]);
                }

                writer.Write(this.AchievementsProgress.NumberOfWonMatches);

                writer.Close();
            }
        }
        catch (System.ArgumentNullException)
        {
            // Each handler logs and shows the save error popup instead of rethrowing.
            Debug.Log("path is null");
            GlobalManager.Instance.ShowSaveErrorPopup(true);
        }
        catch (System.ArgumentException)
        {
            Debug.Log("path is a zero-length string, contains only white space, or contains one or more invalid characters as defined by InvalidPathChars");
            GlobalManager.Instance.ShowSaveErrorPopup(true);
        }
        catch (System.IO.PathTooLongException)
        {
            Debug.Log("The specified path, file name, or both exceed the system-defined maximum length. For example, on Windows-based platforms, paths must be less than 248 characters, and file names must be less than 260 characters");
            GlobalManager.Instance.ShowSaveErrorPopup(true);
        }
        catch (System.IO.DirectoryNotFoundException)
        {
            Debug.Log("The specified path is invalid, (for example, it is on an unmapped drive)");
            GlobalManager.Instance.ShowSaveErrorPopup(true);
        }
        catch (System.UnauthorizedAccessException)
        {
            Debug.Log("The caller does not have the required permission OR path specified a read-only file or directory");
            GlobalManager.Instance.ShowSaveErrorPopup(true);
        }
        catch (System.NotSupportedException)
        {
            Debug.Log("path is in an invalid format");
            GlobalManager.Instance.ShowSaveErrorPopup(true);
        }
    }

    // Load
    public void Load()
    {
        // ResetAll first leaves an empty ladder, two default unlock entries and TOTAL_CHARACTERS
        // as the chosen character. A missing file keeps these defaults, and a failed read keeps
        // whatever was read before the failure.
        ResetAll();

        if (!File.Exists(SavedDataPath))
        {
            // With no save file nothing is read, and IsSinglePlayerInitialized stays false.
            InitializeSinglePlayer();
            return;
        }

        try
        {
            using (BinaryReader reader = new BinaryReader(File.OpenRead(SavedDataPath)))
            {
                MySinglePlayerCharacter = (SBJB2TECharacters)reader.ReadInt32();

                int iSinglePlayerProgressCount = reader.ReadInt32();
                for (int i = 0; i < iSinglePlayerProgressCount; ++i)
                {
                    SBJB2TECharacters character = (SBJB2TECharacters)reader.ReadInt32();
                    bool bDefeated = reader.ReadBoolean();
                    SinglePlayerProgress.Add(new KeyValuePair<SBJB2TECharacters, bool>(character, bDefeated));
                }

                int iUnlockedCharactersCount = reader.ReadInt32();
                for (int i = 0; i < iUnlockedCharactersCount; ++i)
                {
                    SBJB2TECharacters character = (SBJB2TECharacters)reader.ReadInt32();
                    bool bUnlocked = reader.ReadBoolean();
                    // Entries are written by index into the slots seeded by ResetAll rather than
                    // appended, so the list keeps its size.
                    UnlockedCharacters[i] = new KeyValuePair<SBJB2TECharacters, bool>(character, bUnlocked); //true = unlocked for 'i' index in list
                }

                // Achievements
                int iCompletedCharactersLength = reader.ReadInt32();
                for (int i = 0; i < iCompletedCharactersLength; ++i)
                {
                    // The achievement arrays are filled in place, inside the arrays
                    // AchievementsProgress already holds.
                    this.AchievementsProgress.CompletedCharacters[i] = reader.ReadBoolean();
                }
                int iCompletedCountriesLength = reader.ReadInt32();
                for (int i = 0; i < iCompletedCountriesLength; ++i)
                {
                    this.AchievementsProgress.CompletedCountries[i] = reader.ReadBoolean();
                }
                this.AchievementsProgress.NumberOfWonMatches = reader.ReadInt16();

                reader.Close();
            }
        }
        catch (System.ArgumentNullException)
        {
            // ArgumentNullException has to precede ArgumentException, its base type. Each handler
            // logs and shows the load error popup instead of rethrowing.
            Debug.Log("path is null");
            GlobalManager.Instance.ShowLoadErrorPopup(true);
        }
        catch (System.ArgumentException)
        {
            Debug.Log("path is a zero-length string, contains only white space, or contains one or more invalid characters as defined by InvalidPathChars");
            GlobalManager.Instance.ShowLoadErrorPopup(true);
        }
        catch (System.IO.PathTooLongException)
        {
            Debug.Log("The specified path, file name, or both exceed the system-defined maximum length. For example, on Windows-based platforms, paths must be less than 248 characters, and file names must be less than 260 characters");
            GlobalManager.Instance.ShowLoadErrorPopup(true);
        }
        catch (System.IO.DirectoryNotFoundException)
        {
            Debug.Log("The specified path is invalid, (for example, it is on an unmapped drive)");
            GlobalManager.Instance.ShowLoadErrorPopup(true);
        }
        catch (System.UnauthorizedAccessException)
        {
            Debug.Log("The specified path is invalid, (for example, it is on an unmapped drive)");
            GlobalManager.Instance.ShowLoadErrorPopup(true);
        }
        catch (System.IO.FileNotFoundException)
        {
            Debug.Log("The file specified in path was not found");
            GlobalManager.Instance.ShowLoadErrorPopup(true);
        }
        catch (System.NotSupportedException)
        {
            Debug.Log("path is in an invalid format");
            GlobalManager.Instance.ShowLoadErrorPopup(true);
        }
        catch (System.IO.IOException)
        {
            // IOException comes last because the path, directory and file-not-found exceptions
            // above derive from it, and C# rejects a base-type catch placed before a derived one.
            // It also covers a file that ends early, since EndOfStreamException is an IOException.
            Debug.Log("An I/O error occurred while opening the file");
            GlobalManager.Instance.ShowLoadErrorPopup(true);
        }
    }
}
