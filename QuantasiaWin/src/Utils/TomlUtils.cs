using EvroLio;
using QuantasiaWin.Models;
using Tomlyn;

namespace QuantasiaWin.Utils;

/// <summary>
/// Reads and writes the TOML config file beside the program.
/// </summary>
public static class TomlUtils
{
    public static string ConfigPath => Path.Combine(ProcessUtils.StartupPath, "QuantasiaWin.toml");

    /// <summary>
    /// The whole config file.
    /// </summary>
    public static Config GetConfig()
    {
        return TomlSerializer.Deserialize<Config>(File.ReadAllText(ConfigPath));
    }

    /// <summary>
    /// The config file with only its enabled services.
    /// </summary>
    public static Config GetFilteredConfig()
    {
        Config config = GetConfig();
        config.Services = config.Services?.Where(s => s.Enabled).ToList();
        return config;
    }

    /// <summary>
    /// Writes the config back to its file.
    /// </summary>
    public static void SaveConfig(Config config)
    {
        File.WriteAllText(ConfigPath, TomlSerializer.Serialize(config));
    }
}
