/*
 * Drives a bouncingBall game frame by frame without its Run loop and reads its private fields by
 * reflection to check the ball's motion and the ad banner's texture. Start sets the two
 * environment variables that SomaAd.GetAd reads before building the game, so each test chooses
 * whether an ad image is served. The tap tests push touch events into the window's touch panel and
 * capture standard output, where WebBrowserTask.Show writes the link it opens.
 */
using System;
using System.IO;
using System.Reflection;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Xunit;

// The games share one SDL and one touch panel, so they run one after another
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SOMA_Sample___XNA___Comm_Layer
{
    public class bouncingBallTests : IDisposable
    {
        // a 1x1 red PNG, served as the ad's image
        const string RedPixelPng = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4z8AAAAMBAQDJ/pLvAAAAAElFTkSuQmCC";
        const string AdUri = "http://localhost/ad";

        bouncingBall game;

        [Fact]
        public void BallBouncesInsideTheAreaAboveTheBanner()
        {
            Start(null);
            bool turnedX = false;
            bool turnedY = false;
            // The loop ends once the ball has moved left and up at least once, or after 400
            // frames; the assert below fails if either turn never came.
            for (int frame = 0; frame < 400 && !(turnedX && turnedY); frame++)
            {
                game.RunOneFrame();
                Vector2 position = Field<Vector2>("position");
                Vector2 direction = Field<Vector2>("direction");
                turnedX |= direction.X < 0;
                turnedY |= direction.Y < 0;
                // the 100x100 ball stays in 480x720, give or take one step
                Assert.InRange(position.X, -3, 383);
                Assert.InRange(position.Y, -2, 622);
            }
            Assert.True(turnedX && turnedY);
        }

        [Fact]
        public void ServedAdReplacesTheSampleAd()
        {
            Start(RedAdImage());
            Texture2D banner = Field<Texture2D>("textureSomaAd");
            Color[] pixels = new Color[1];
            banner.GetData(pixels);
            // A width of 1 rather than the sample's 480 shows that the served image replaced the
            // banner texture.
            Assert.Equal(1, banner.Width);
            Assert.Equal(Color.Red, pixels[0]);
        }

        [Fact]
        public void CorruptServedAdKeepsTheSampleAd()
        {
            string path = Path.Combine(Path.GetTempPath(), "corruptAd.png");
            // The file exists, so GetAd copies it and reports success, but its bytes are not a
            // PNG, so the sample banner is expected to remain.
            File.WriteAllText(path, "not an image");
            Start(path);
            Texture2D banner = Field<Texture2D>("textureSomaAd");
            Assert.Equal(new Point(480, 80), new Point(banner.Width, banner.Height));
        }

        [Fact]
        public void BannerKeepsTheSampleAdWithoutAnAd()
        {
            Start(null);
            Texture2D banner = Field<Texture2D>("textureSomaAd");
            Assert.Equal(new Point(480, 80), new Point(banner.Width, banner.Height));
        }

        [Fact]
        public void TapOnTheBannerOpensTheAdLinkOnce()
        {
            // y 760 lies in the 80-pixel band from 720 to 800 below the play area, and exactly one
            // line, the ad link, is expected.
            Assert.Equal(new[] { AdUri }, TapAt(240, 760));
        }

        [Fact]
        public void TapAboveTheBannerOpensNothing()
        {
            // Row 719 is the last row above the band, so no line is expected.
            Assert.Empty(TapAt(240, 719));
        }

        // Create the game as Program does and run its first frames
        void Start(string adImage)
        {
            // A null value removes the variable, so GetAd sets Status to "error" and serves
            // nothing.
            Environment.SetEnvironmentVariable("SOMA_AD_IMAGE", adImage);
            Environment.SetEnvironmentVariable("SOMA_AD_URI", AdUri);
            game = new bouncingBall();
            for (int frame = 0; frame < 3; frame++)
                game.RunOneFrame();
        }

        string RedAdImage()
        {
            string path = Path.Combine(Path.GetTempPath(), "redAd.png");
            File.WriteAllBytes(path, Convert.FromBase64String(RedPixelPng));
            return path;
        }

        T Field<T>(string name)
        {
            return (T)typeof(bouncingBall).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game);
        }

        // Tap the touch panel of the game's window as the phone's screen would, and return the lines the game writes
        string[] TapAt(float x, float y)
        {
            Start(RedAdImage());
            object touchPanel = typeof(GameWindow).GetField("TouchPanelState", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game.Window);
            MethodInfo addEvent = touchPanel.GetType().GetMethod("AddEvent", BindingFlags.NonPublic | BindingFlags.Instance,
                new Type[] { typeof(int), typeof(TouchLocationState), typeof(Vector2) });
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                // A press and a release with the same touch id at one point make a tap.
                addEvent.Invoke(touchPanel, new object[] { 1, TouchLocationState.Pressed, new Vector2(x, y) });
                addEvent.Invoke(touchPanel, new object[] { 1, TouchLocationState.Released, new Vector2(x, y) });
                for (int frame = 0; frame < 3; frame++)
                    game.RunOneFrame();
            }
            finally
            {
                // Restored in finally so a failing frame does not leave later tests writing into
                // this buffer.
                Console.SetOut(console);
            }
            // Empty entries are dropped, so a game that writes nothing yields an empty array.
            return output.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
        }

        public void Dispose()
        {
            game.Dispose();
        }
    }
}
