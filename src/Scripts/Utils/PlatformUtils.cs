using UnityEngine;

/// <summary>
/// Checks the build target from the platform that the engine reports.
/// </summary>
public static class PlatformUtils
{
    public static bool IsBuildTarget(SBJB2TESupportedPlatforms _platform)
    {
        switch (_platform)
        {
            case SBJB2TESupportedPlatforms.PC_WINDOWS:
                return Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor;
            case SBJB2TESupportedPlatforms.STANDALONE:
                return Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.LinuxPlayer;
            case SBJB2TESupportedPlatforms.WEBGL:
                return Application.platform == RuntimePlatform.WebGLPlayer;
            case SBJB2TESupportedPlatforms.PS4:
                return Application.platform == RuntimePlatform.PS4;
            case SBJB2TESupportedPlatforms.PSVITA:
                return Application.platform == RuntimePlatform.PSP2;
            case SBJB2TESupportedPlatforms.XBOXONE:
                return Application.platform == RuntimePlatform.XboxOne;
            default:
                // SBJB2TE_GAMERS_PC_WIN is a build of its own, not a platform that the engine reports
                return false;
        }
    }
}
