/*
 * Current types, stored by name in a two-character column, so names must stay short.
 */
using System.ComponentModel.DataAnnotations;

namespace RenveDex.Core.Modelle;

public enum Stromtyp { AC, DC }
