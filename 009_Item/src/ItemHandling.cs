using Interfaces;

namespace Item
{
}
