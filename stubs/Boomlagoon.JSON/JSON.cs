// Stand-in for the Boomlagoon.JSON asset: two scripts import it and use nothing of it.
namespace Boomlagoon.JSON { }
