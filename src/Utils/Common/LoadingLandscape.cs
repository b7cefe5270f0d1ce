/*
 * Landscape loading screen. It fills a slider and a coin image over time from Time.deltaTime. When
 * the fill is complete, it asynchronously loads the scene name stored in PlayerPrefs under
 * Constance.SCENE_NAME. Start must run first because it reads that name and resets progress. After
 * that, Update drives both the bar and the single hand-off to the coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Utils.Common
{
    public class LoadingLandscape : MonoBehaviour
    {
        public float start;
        private bool isLoading;
        private bool loadScene;
        public float speed = 0.4f;
        public string LoadingSceneName;
        public Slider sliderBar;
        public RectTransform rectComponent;
        public Image imageComp;
        public Image coindImage;
        string scene;

        // Use this for initialization
        void Start()
        {
            Screen.orientation = ScreenOrientation.Landscape;
            Time.timeScale = 1;
            isLoading = false;
            // This overrides the inspector value, so a full bar takes about 2.2 seconds.
            speed = 0.45f;
            scene = PlayerPrefs.GetString(Constance.SCENE_NAME);
            start = 0;
            sliderBar.minValue = 1;
            sliderBar.maxValue = 100;
        }

        public void LoadingScene(string loadingScene)
        {
            LoadingSceneName = loadingScene;
            isLoading = true;
        }

        // Update is called once per frame
        void Update()
        {
            int percentText = 0;
            if (start < 1)
            {
                start += Time.deltaTime * speed;
                // At 60 fps each frame adds about 0.0075. At start 0.5 the slider shows 50. The
                // last step can take start a little past 1.
                percentText = (int)(start * 100);
                sliderBar.value = percentText;
				coindImage.fillAmount = start;
				Color newColor = coindImage.color;
				newColor.a = start;
				coindImage.color = newColor; 
            }
            else
            {
                LoadingScene(scene);
            }

            if (isLoading && !loadScene)
            {
                // Setting this before StartCoroutine prevents a second load on later frames, even
                // though LoadingScene keeps setting isLoading.
                loadScene = true;
                StartCoroutine(LoadNewScene(LoadingSceneName));
            }
        }

        IEnumerator LoadNewScene(string sceneName)
        {
            AsyncOperation async = SceneManager.LoadSceneAsync(sceneName);
            while (!async.isDone)
            {
                yield return null;
            }
        }
    }
}
