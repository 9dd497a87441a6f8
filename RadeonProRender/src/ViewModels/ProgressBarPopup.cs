/*
 * Shows a small popup at screen centre whose progress bar advances by a fixed step on each Update.
 * Start resets the bar and shows the form. Further Start calls are ignored until Finish closes it.
 */
using System.Drawing;
using System.Windows.Forms;
using UsdDataConverter.Interfaces;

namespace RadeonProRender.ViewModels
{
  internal class ProgressBarPopup : IProgressReporter
  {
    private readonly Form _form;

    private readonly ProgressBar _progressBar;

    private int _step;

    private bool _isShowed;

    public ProgressBarPopup()
    {
      _form = new Form();
      _progressBar = new ProgressBar();


      _form.StartPosition = FormStartPosition.CenterScreen;
      _form.Controls.Add( _progressBar );
      // With no control box and empty text the form has no title bar, so the user cannot close it
      // while work is running.
      _form.ControlBox = false;
      _form.Text = string.Empty;

      var formSize = _form.Size;
      formSize.Width = 166;
      formSize.Height = 50;
      _form.Size = formSize;

      var progressBarSize = _progressBar.Size;
      progressBarSize.Width = _form.Size.Width;
      _progressBar.Size = progressBarSize;
    }

    public void Update()
    {
      _progressBar.Value += _step;
    }

    public void Start( int stepSize )
    {
      if( _isShowed ) return;

      _step = stepSize;
      _progressBar.Value = 0;
      _form.Show();
      _isShowed = true;
    }

    public void Finish()
    {
      if( _isShowed )
      {
        _form.Close();
        _isShowed = false;
      }
    }
  }
}
