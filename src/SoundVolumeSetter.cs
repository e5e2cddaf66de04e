/*
 * Converts three integer settings into values for exposed mixer parameters, centring each on 10.
 * Above 10 the value rises linearly, below 10 it falls quadratically, and a setting of 0 or less
 * gives -100.
 */
using UnityEngine;
using UnityEngine.Audio;
using ScriptableObjectArchitecture;

public class SoundVolumeSetter : MonoBehaviour
{
    [SerializeField] private IntVariable MainVolumeSettingLevel;
    [SerializeField] private IntVariable UIVolumeSettingLevel;
    [SerializeField] private IntVariable VoiceVolumeSettingLevel;

    [SerializeField] private AudioMixerGroup mixerGameGroup;
    [SerializeField] private AudioMixerGroup mixerUIGroup;
    [SerializeField] private AudioMixerGroup mixerVoiceGroup;

    public void Set()
    {
        int master = MainVolumeSettingLevel.Value - 10;
        
        // Example: setting 15 gives 5 × 0.9 = 4.5, setting 6 gives -4 and so 16 × -0.5 = -8, and
        // exactly 10 gives 0.04.
        if (master > 0)
            mixerGameGroup.audioMixer.SetFloat("soundGameVolume", master * 0.9f);

        else if (master <= -10)
            mixerGameGroup.audioMixer.SetFloat("soundGameVolume", -100);

        else if (master == 0)
            mixerGameGroup.audioMixer.SetFloat("soundGameVolume", 0.04f);

        else
            mixerGameGroup.audioMixer.SetFloat("soundGameVolume", master * master * -0.5f);

        int ui = UIVolumeSettingLevel.Value - 10;

        // UI values are offset from -4.56: setting 13 gives -4.56 + 4.2 = -0.36, and setting 7
        // gives -4.56 - 4.5 = -9.06.
        if (ui > 0)
            mixerUIGroup.audioMixer.SetFloat("soundUIVolume", -4.56f + ui * 1.4f);

        else if (ui <= -10)
            mixerUIGroup.audioMixer.SetFloat("soundUIVolume", -100);

        else if (ui == 0)
            mixerUIGroup.audioMixer.SetFloat("soundUIVolume", -4.56f);

        else
            mixerUIGroup.audioMixer.SetFloat("soundUIVolume", -4.56f + ui * ui * -0.5f);

        // Voice volume scaling

        int voice = VoiceVolumeSettingLevel.Value - 10;

        // Voice uses a base of -20.7 with gentler slopes: setting 12 gives -18.5, and setting 5
        // gives -20.7 - 7.5 = -28.2.
        if (voice > 0)
            mixerVoiceGroup.audioMixer.SetFloat("soundVoiceVolume", -20.7f + voice * 1.1f);

        else if (voice <= -10)
            mixerVoiceGroup.audioMixer.SetFloat("soundVoiceVolume", -100);

        else if (voice == 0)
            mixerVoiceGroup.audioMixer.SetFloat("soundVoiceVolume", -20.7f);

        else
            mixerVoiceGroup.audioMixer.SetFloat("soundVoiceVolume", -20.7f + voice * voice * -0.3f);
    }
}
