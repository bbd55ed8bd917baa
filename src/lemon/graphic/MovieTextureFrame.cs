using System;
using UnityEngine;
using lemon.graphic;

namespace lemon.graphic
{
    /// <summary>
    /// Simple wrap class to handle a MovieTexture as a plane with a texture.
    /// </summary>
    public class MovieTextureFrame : TextureFrame
    {

        /// <summary>
        /// The movie texture property:
        /// </summary>
        public MovieTexture movieTexture { get; private set; }
        /// <summary>
        /// The audio source component used for the movie audio clip.
        /// </summary>
        public AudioSource audioSource { get; private set; }

        //////////////////////////////


        /// <summary>
        /// Generates a MovieFrame game object.
        /// </summary>
        /// <param name="texture">Texture.</param>
        public static MovieTextureFrame GenerateGameObject(MovieTexture texture)
        {
            return GenerateGameObject(texture, ScaleMode.SmallerAsReference);
        }

        /// <summary>
        /// Generates the game object.
        /// </summary>
        /// <returns>The game object.</returns>
        /// <param name="texture">
        /// Texture to be used as plane material.</param>
        /// <param name="scaleMode">
        /// The scale mode of the quad frame that can fix width, fix height or based 
        /// of smaller width or height keeping the aspect ratio.</param>
        public static MovieTextureFrame GenerateGameObject(MovieTexture texture, ScaleMode scaleMode)
        {
            GameObject gameObject = new GameObject ("MovieTextureFrame");
            MovieTextureFrame instance = gameObject.AddComponent<MovieTextureFrame> ();
            // The texture's own width and height are passed, so the frame keeps the movie's aspect
            // ratio.
            instance.Init (texture, texture.width, texture.height, scaleMode);
            return instance;
        }


        protected void Init (MovieTexture source, int width, int height, ScaleMode scaleMode)
        {
            movieTexture = source;
            // Each frame gets its own AudioSource carrying the movie's audio clip; play, pause and
            // stop act on video and audio together.
            audioSource = gameObject.AddComponent <AudioSource>();
            audioSource.clip = movieTexture.audioClip;

            // The base Init creates the quad and material. It must run before the quad's renderer
            // is touched on the next line, because quadObject is null until then.
            base.Init (movieTexture, movieTexture.width, movieTexture.height, scaleMode);
            quadObject.GetComponent<Renderer>().material.color = Color.white;

            // The actions are built once and the getters return these same instances, so callers
            // can bind them to input or to slide steps.
            m_playAction = new DelegateAction(Play);
            m_pauseAction = new DelegateAction(Pause);
            m_stopAction = new DelegateAction(Stop);
        }
        #region Movie Control Methods

        public void Play()
        {
            // Video and audio are started one after the other with no sync step, so each keeps its
            // own clock.
            movieTexture.Play ();
            audioSource.Play ();
        }

        public void Pause()
        {
            movieTexture.Pause ();
            audioSource.Pause ();
        }
        public void Stop()
        {
            movieTexture.Stop ();
            audioSource.Stop ();
        }

        #endregion


        /// <summary>
        /// Returns the play action that can be used to control the movie.
        /// </summary>
        /// <returns>The play action.</returns>
        public Action GetPlayAction()
        {
            return m_playAction;
        }

        /// <summary>
        /// Returns the pause action that can be used to control the movie.
        /// </summary>
        /// <returns>The pause action.</returns>
        public Action GetPauseAction()
        {
            return m_pauseAction;
        }

        /// <summary>
        /// Returns the stop action that can be used to control the movie.
        /// </summary>
        /// <returns>The stop action.</returns>
        public Action GetStopAction()
        {
            return m_stopAction;
        }

        /// <summary>
        /// Action that plays the movie texture.
        /// </summary>
        private Action m_playAction;
        /// <summary>
        /// Action that pauses the movie texture.
        /// </summary>
        private Action m_pauseAction;
        /// <summary>
        /// Action that stops the movie texture.
        /// </summary>
        private Action m_stopAction;
    }
}
