/*
 * Two states an expansion can be in: Missing (0) or Installed (1).
 */
using UnityEngine;

public enum ExpansionsStatus
{
    Missing,
    Installed,
}
