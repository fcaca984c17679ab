using UnityEngine;

/// <summary>
/// Precipitation over a theme: a field of particles spread across the theme area that fall, rise
/// or blow in one direction and wrap around at the edges. Rain, water and the AIWar streaks are
/// drawn as short lines along their motion; snow and sparkles as small squares. Everything is drawn
/// with the renderer's line art, so no weather images are needed.
/// </summary>
public class WeatherAnimator
{
    private readonly float[] particleX;
    private readonly float[] particleY;
    private readonly float[] particleSpeed;
    private readonly float directionX;
    private readonly float directionY;
    /// <summary>
    /// Length of the streak drawn behind a particle; 0 draws a square of dotSize instead.
    /// </summary>
    private readonly float streakLength = 0f;
    private readonly float dotSize = 2f;
    private readonly Color tint = Color.white;

    public WeatherAnimator( SceneWeatherType Weather, PrecipitationDirection Direction )
    {
        int count = 0;
        float minSpeed = 0f, maxSpeed = 0f;
        switch ( Weather )
        {
            case SceneWeatherType.RainDark:
                count = 300; minSpeed = 14f; maxSpeed = 20f; streakLength = 18f;
                tint = new Color( 0.55f, 0.6f, 0.7f, 0.6f );
                break;
            case SceneWeatherType.RainLight:
                count = 150; minSpeed = 10f; maxSpeed = 16f; streakLength = 14f;
                tint = new Color( 0.75f, 0.8f, 0.9f, 0.45f );
                break;
            case SceneWeatherType.Snow:
                count = 250; minSpeed = 1f; maxSpeed = 3f; dotSize = 3f;
                tint = new Color( 1f, 1f, 1f, 0.85f );
                break;
            case SceneWeatherType.SnowLight:
                count = 120; minSpeed = 1f; maxSpeed = 2f; dotSize = 2f;
                tint = new Color( 1f, 1f, 1f, 0.7f );
                break;
            case SceneWeatherType.Sparkle:
                count = 80; minSpeed = 0.3f; maxSpeed = 1f; dotSize = 2f;
                tint = new Color( 1f, 1f, 0.8f, 0.8f );
                break;
            case SceneWeatherType.Water:
                count = 120; minSpeed = 3f; maxSpeed = 6f; streakLength = 10f;
                tint = new Color( 0.6f, 0.8f, 1f, 0.35f );
                break;
            case SceneWeatherType.AIWar:
                count = 100; minSpeed = 6f; maxSpeed = 12f; streakLength = 24f;
                tint = new Color( 1f, 0.3f, 0.2f, 0.5f );
                break;
        }

        // Diagonals lean half a pixel sideways for each pixel down.
        switch ( Direction )
        {
            case PrecipitationDirection.Down: directionX = 0f; directionY = 1f; break;
            case PrecipitationDirection.DiagonalLeft: directionX = -0.5f; directionY = 1f; break;
            case PrecipitationDirection.DiagonalRight: directionX = 0.5f; directionY = 1f; break;
            case PrecipitationDirection.Right: directionX = 1f; directionY = 0f; break;
            case PrecipitationDirection.Left: directionX = -1f; directionY = 0f; break;
            case PrecipitationDirection.Up: directionX = 0f; directionY = -1f; break;
        }

        particleX = new float[count];
        particleY = new float[count];
        particleSpeed = new float[count];
        for ( int i = 0; i < count; i++ )
        {
            particleX[i] = Configuration.PermanentRandom.NextFloat( 0f, GameTheme.THEME_WIDTH );
            particleY[i] = Configuration.PermanentRandom.NextFloat( 0f, GameTheme.THEME_HEIGHT );
            particleSpeed[i] = Configuration.PermanentRandom.NextFloat( minSpeed, maxSpeed );
        }
    }

    /// <summary>
    /// Moves every particle one step along the direction at its own speed, plus the drift sideways
    /// in quarter pixels: a drift of -4 adds one pixel to the left per step.
    /// </summary>
    public void UpdatePositions( int Drift )
    {
        float drift = Drift / 4f;
        for ( int i = 0; i < particleX.Length; i++ )
        {
            particleX[i] += directionX * particleSpeed[i] + drift;
            particleY[i] += directionY * particleSpeed[i];

            if ( particleX[i] < 0f )
                particleX[i] += GameTheme.THEME_WIDTH;
            else if ( particleX[i] >= GameTheme.THEME_WIDTH )
                particleX[i] -= GameTheme.THEME_WIDTH;
            if ( particleY[i] < 0f )
                particleY[i] += GameTheme.THEME_HEIGHT;
            else if ( particleY[i] >= GameTheme.THEME_HEIGHT )
                particleY[i] -= GameTheme.THEME_HEIGHT;
        }
    }

    public void Render( UnityRenderer R, Color Diffuse )
    {
        Color color = tint * Diffuse;
        float halfDot = dotSize / 2f;
        for ( int i = 0; i < particleX.Length; i++ )
        {
            float x = particleX[i];
            float y = particleY[i];
            if ( streakLength > 0f )
                R.DrawLineAngled( x, y, x - directionX * streakLength, y - directionY * streakLength, ZenmevelLineType.Basic, 1f, color,
                    AnchorLocation.Length, DrawIn.ScreenUnits, DrawLayer.CutsceneGraphics );
            else
                R.DrawFilledRectangle( Mathf.RoundToInt( x - halfDot ), Mathf.RoundToInt( y - halfDot ), Mathf.RoundToInt( x + halfDot ), Mathf.RoundToInt( y + halfDot ),
                    color, DrawIn.ScreenUnits, DrawLayer.CutsceneGraphics );
        }
    }
}
