using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using System.IO.IsolatedStorage;
using System.IO;
using System.Windows.Resources;
using SOMAWP7;
using Microsoft.Phone.Tasks;

namespace SOMA_Sample___XNA___Comm_Layer
{
    public class bouncingBall : Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;

        // a reference to our SOMA ad object
        SomaAd somaAd;
        // our XNA texture for displaying the soma ad
        Texture2D textureSomaAd;

        SpriteFont myFont;

        // our XNA texture that holds our moving bouncing ball
        Texture2D balanceBall;
        // Our foo ball's positional and directional information
        Vector2 direction = new Vector2(3, 2);
        Vector2 position = new Vector2(100, 100);

        // Position of soma ad on screen
        Vector2 somaAdPosition = new Vector2(0, 720);
        Vector2 somaAdSize = new Vector2(480, 80);

        string currentAdImageFileName = "";

        public bouncingBall ()
            : base()
        {
            // These define the size of our window
            graphics = new GraphicsDeviceManager(this);
            graphics.IsFullScreen = true;            
            // Portrait layout, 480 wide by 800 tall. The ad fills the bottom 80 rows.
            graphics.PreferredBackBufferHeight = 800;
            graphics.PreferredBackBufferWidth = 480;

            // One tick is 100 ns, so 333333 ticks is about 33.3 ms per frame, which gives 30
            // frames per second.
            this.TargetElapsedTime = TimeSpan.FromTicks(333333); // locked to 30 fps

            Content.RootDirectory = "Content";
        }

        /// <summary>
        /// The ad is requested here, before LoadContent. Update swaps in the downloaded image once
        /// the ad reports success.
        /// </summary>
        protected override void Initialize()
        {
            // create an object for the ad
            somaAd = new SomaAd();
            // setup the ad to Get from the SOMA server
            somaAd.Adspace = 0;
            somaAd.Pub = 0;

            // setup the ad space and the size of the ad
            // ad will come down in this form factor
            somaAd.AdSpaceHeight = 80;
            somaAd.AdSpaceWidth = 480;

            // Trigger to the ad to go do the GET
            somaAd.GetAd();

            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {

            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);

            // load our xna font
            myFont = this.Content.Load<SpriteFont>("SegoeFont");

            // load the XNA texture for our moving ball
            // XNA will manage the lifecycle of this image 
            balanceBall = this.Content.Load<Texture2D>("balanceBall");

            // Load the dummy soma ad off the phone for display purposes if it doesn't resolve from the server
            textureSomaAd = this.Content.Load<Texture2D>("sampleAd");

            // enable touch gesture
            TouchPanel.EnabledGestures = GestureType.Tap;
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
            // clean up our ad when finished.
            somaAd.Dispose();
        }

        protected override void Update(GameTime gameTime)
        {
            // The phone's Back button exits the game.
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
                Exit();


            // Poll for current touch gestures
            while (TouchPanel.IsGestureAvailable)
            {
                GestureSample gesture = TouchPanel.ReadGesture();
                if (gesture.GestureType == GestureType.Tap)
                {
                    Vector2 tapPosition = gesture.Position;


                    // The hit box spans X 0 to 480 and Y 720 to 800. It must match the rectangle
                    // drawn in Draw, which is built from these same fields.
                    if ((tapPosition.X >= 0) && (tapPosition.X < somaAdSize.X) &&
                        (tapPosition.Y >= somaAdPosition.Y) && (tapPosition.Y < (somaAdPosition.Y + somaAdSize.Y)))
                    {
                        // they tapped on our ad, display in a browser
                        WebBrowserTask webBrowserTask = new WebBrowserTask();
                        webBrowserTask.URL = somaAd.Uri;
                        webBrowserTask.Show();
                    }
                }
            }

            // Move foo ball and give it some motion/bounce
            position = Vector2.Add(position, direction);

            // The ball is drawn 100 by 100, so it bounces inside 480 by 720 and stays above the
            // banner. It can overshoot the edge by up to one step before reversing.
            if (position.X + 100 > 480 || position.X < 0)
            {
                direction.X *= -1;
            }

            if (position.Y + 100 > 720 || position.Y < 0)
            {
                direction.Y *= -1;
            }

            // Load and refresh the soma ad display texture on screen using an asset from SOMA 
            if ((somaAd.Status == "success") && (somaAd.AdImageFileName != null) && somaAd.ImageOK)
            {
                try
                {
                    // The texture is reloaded only when the ad's image file name changes. The name
                    // is recorded before the file is opened, so if the open throws, that same file
                    // is not tried again.
                    if (currentAdImageFileName != somaAd.AdImageFileName)
                    {
                        // new ad to load, do the load
                        currentAdImageFileName = somaAd.AdImageFileName;

                        // open up our isolated store for the asset file
                        using (IsolatedStorageFile isolatedStorageFile = IsolatedStorageFile.GetUserStoreForApplication())
                        using (IsolatedStorageFileStream isoFileStream = new IsolatedStorageFileStream(somaAd.AdImageFileName, System.IO.FileMode.Open, isolatedStorageFile))
                        {
                            textureSomaAd = Texture2D.FromStream(this.GraphicsDevice, isoFileStream);
                        }
                    }
                }
                catch (Exception e) when (e is IsolatedStorageException || e is InvalidOperationException)
                {
                    // The error is swallowed, so the banner keeps its last texture, which is the
                    // bundled sample ad until a download loads. A file that fails to open or an
                    // image that fails to decode is caught here.
                }
            }

            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.CornflowerBlue);

            // Draw the moving bouncing globe
            spriteBatch.Begin();
            spriteBatch.Draw(balanceBall, new Rectangle((int)position.X, (int)position.Y, 100, 100), Color.White);
            spriteBatch.End();

            // Draw the SOMA ad on the screen
            spriteBatch.Begin();
            // This second batch runs after the ball's batch, so the banner draws over anything
            // beneath it.
            spriteBatch.Draw(textureSomaAd, new Rectangle((int)somaAdPosition.X, (int)somaAdPosition.Y, (int)somaAdSize.X, (int)somaAdSize.Y), Color.White);
            spriteBatch.End();
            base.Draw(gameTime);
        }
    }
}
