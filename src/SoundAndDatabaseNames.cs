/*
 * Serializable pair of strings, a database name and a sound name.
 */
using System;

[Serializable]
public class SoundAndDatabaseNames
{
    public string databaseName;
    public string soundName;

}
