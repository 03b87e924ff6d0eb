using System.Windows.Forms;

namespace Intel.TouchLib_Shim
{
}
