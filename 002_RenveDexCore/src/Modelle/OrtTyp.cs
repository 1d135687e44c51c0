/*
 * Kinds of charging location, stored by member name, so renaming a member breaks stored rows.
 */
using System.ComponentModel.DataAnnotations;

namespace RenveDex.Core.Modelle;

public enum OrtTyp
{
    Zuhause, Arbeit, Oeffentlich, Hotel, Sonstig
}
