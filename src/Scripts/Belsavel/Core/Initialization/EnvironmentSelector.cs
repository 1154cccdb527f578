/*
 * A debug screen that shows the current build environment and lets buttons switch it. Each click
 * handler passes one environment to AppConfig.Instance.Environment. That setter ignores the change
 * outside debug builds, and otherwise saves it and quits. The back handler destroys the selector's
 * GameObject.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Belsavel.Core.Initialization
{
    public class EnvironmentSelector : MonoBehaviour
    {

        [SerializeField]
        private string _startupSceneName;
        [SerializeField]
        private Text _currentEnvLabel;

        void Start()
        {
            // Reading through AppConfig creates its config fields on first use if nothing has done
            // so yet.
            _currentEnvLabel.text = AppConfig.Instance.Environment.ToString();
        }

        public void OnClickLocal()
        {
            ChangeEnvironment(AppConfig.BuildEnvironment.LOCAL);
        }

        public void OnClickDevQa()
        {
            ChangeEnvironment(AppConfig.BuildEnvironment.DEV_QA);
        }

        public void OnClickWorkingQa()
        {
            ChangeEnvironment(AppConfig.BuildEnvironment.WORKING_QA);
        }

        public void OnClickStagingQa()
        {
            ChangeEnvironment(AppConfig.BuildEnvironment.STAGING_QA);
        }

        public void OnClickExternalQa()
        {
            ChangeEnvironment(AppConfig.BuildEnvironment.EXTERNAL_QA);
        }

        public void OnClickProd()
        {
            ChangeEnvironment(AppConfig.BuildEnvironment.PROD);
        }

        public void OnClickBack()
        {
            // Destroys the whole GameObject, not just this component.
            Destroy(gameObject);
        }

        private void ChangeEnvironment(AppConfig.BuildEnvironment buildEnvironment)
        {
            AppConfig.Instance.Environment = buildEnvironment;
        }

        private void LoadStartupScene()
        {
            Application.LoadLevel(_startupSceneName);
        }

    }
}
