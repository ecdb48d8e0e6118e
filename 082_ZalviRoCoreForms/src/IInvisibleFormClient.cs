/*
 * Declares one method through which an implementer receives a Form.
 */
using System.Windows.Forms;

namespace ZalviRo.Core.Forms
{
  public interface IInvisibleFormClient
  {
    void SetInvisibleForm(Form form);
  }
}
