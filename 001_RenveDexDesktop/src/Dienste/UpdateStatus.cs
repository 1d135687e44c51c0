using Velopack;
using Velopack.Sources;

namespace RenveDex.Desktop.Dienste;

/// <summary>Zustand des Update-Mechanismus (Spec 1.4 12.2.1.3).</summary>

public enum UpdateStatus
{
    /// <summary>Kein Update-Kanal eingerichtet (Spec 1.4 12.2.1.3b).</summary>
    NichtEingerichtet,
    /// <summary>Update-Kanal vorhanden, aber (noch) keine installierte Build-Version
    /// (Spec 1.4 12.2.1.3d).</summary>
    NichtInstalliert,
    /// <summary>Installierte Version ist aktuell (Spec 1.4 12.2.3.2).</summary>
    Aktuell,
    /// <summary>Neue Version verfügbar (Spec 1.4 12.2.3.3).</summary>
    Verfuegbar
}
