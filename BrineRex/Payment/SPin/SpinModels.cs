using System.Xml.Serialization;

namespace BrineRex.Payment.SPin
{
}
