/*
 * Checks a Velopack update source and can then download a found release, apply it and restart the
 * app. PruefenAsync must run first, because it creates the manager lazily and stores the found
 * update that GefundeneVersion and InstallierenUndNeustartenAsync read.
 */
using System.Threading.Tasks;
using Velopack;

namespace RenveDex.Desktop.Dienste;

/// <summary>
/// Prueft gegen die Velopack-Updatequelle
/// und installiert ggf. mit Neustart der App.
/// </summary>
public sealed class UpdateDienst
{
    private readonly string? updateUrl;
    private UpdateManager? _manager;
    private UpdateInfo? _gefunden;

    public UpdateDienst(string? updateUrl) => this.updateUrl = updateUrl;

    public string? GefundeneVersion => _gefunden?.TargetFullRelease.Version.ToString();

    public async Task<UpdateStatus> PruefenAsync()
    {
        // The result is cleared up front so that an old result never outlives a check that returns
        // early.
        _gefunden = null;
        if (string.IsNullOrWhiteSpace(updateUrl))
        {
            return UpdateStatus.NichtEingerichtet;
        }
        _manager ??= new UpdateManager(updateUrl);
        if (!_manager.IsInstalled)
        {
            return UpdateStatus.NichtInstalliert;
        }
        _gefunden = await _manager.CheckForUpdatesAsync();
        return _gefunden == null ? UpdateStatus.Aktuell : UpdateStatus.Verfuegbar;
    }

    public async Task InstallierenUndNeustartenAsync()
    {
        // If no earlier check found an update, nothing happens.
        if (_manager == null || _gefunden == null)
        {
            return;
        }
        await _manager.DownloadUpdatesAsync(_gefunden);
        _manager.ApplyUpdatesAndRestart(_gefunden);
    }
}
