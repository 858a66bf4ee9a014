/// <summary>
/// Two music sections with fixed values 0 and 1; a MusicState left at its default is Intro.
/// </summary>
public enum MusicState
{
    Intro = 0,
    Theme = 1
}
