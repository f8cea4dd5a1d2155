namespace BrineRex;
/// <summary>
/// eCommerce integration provider.
/// </summary>
public class eCommerceIntegrationProvider {
    /// <summary>
    /// Leaves Name null until it is set, so readers must handle null.
    /// </summary>
    public eCommerceIntegrationProvider() {
    }

    /// <summary>
    /// Gets or sets the name.
    /// </summary>
    /// <value>The name.</value>
    public string Name { get; set; }
}
