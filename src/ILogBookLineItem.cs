/*
 * Contract for logbook entries: each one reports the solar month it belongs to.
 */
using UnityEngine;

public interface ILogBookLineItem
{
    float GetSolarMonth();
}
