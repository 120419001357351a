/*
 * Contract for objects that carry a collapsed flag which can be read and written.
 */
namespace QuataNex.Common.UI {

    public interface IJsonCollapsable {
        bool IsCollapsed { get; set; }
    }
}
