/*
 * An Entry behavior that fills in a mask's literal characters as the user types and cuts off input
 * longer than the mask. In the mask, 'X' marks a free position and every other character is a
 * literal. Setting Mask records where the literals sit, and every text change inserts any literal
 * that is missing.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace BrineRex.Helpers
{
  public class MaskedBehavior : Behavior<Entry>
  {
    /// <summary>
    /// With the empty default, or any empty mask, _positions stays null and the behavior leaves the
    /// text alone.
    /// </summary>
    private string _mask = "";

    private IDictionary<int, char> _positions;

    public string Mask
    {
      get => _mask;
      set
      {
        _mask = value;
        SetPositions();
      }
    }

    protected override void OnAttachedTo(Entry entry)
    {
      entry.TextChanged += OnEntryTextChanged;
      base.OnAttachedTo(entry);
    }

    protected override void OnDetachingFrom(Entry entry)
    {
      entry.TextChanged -= OnEntryTextChanged;
      base.OnDetachingFrom(entry);
    }


    private void SetPositions()
    {
      if (string.IsNullOrEmpty(Mask))
      {
        _positions = null;
        return;
      }

      // Only an uppercase 'X' is a placeholder. For example, "XXX-XXXX" maps to {3: '-'}, and a
      // lowercase 'x' would be kept as a literal.
      var positions = new Dictionary<int, char>();
      for (var i = 0; i < Mask.Length; i++)
        if (Mask[i] != 'X')
          positions.Add(i, Mask[i]);

      _positions = positions;
    }

    private void OnEntryTextChanged(object sender, TextChangedEventArgs args)
    {
      var entry = sender as Entry;
      var text = entry.Text;

      if (string.IsNullOrWhiteSpace(text) || _positions == null) return;


      // Removes only the last character. Assigning Text raises TextChanged again, which runs this
      // handler on the shortened text.
      if (text.Length > _mask.Length)
      {
        entry.Text = text.Remove(text.Length - 1);
        return;
      }

      // A literal is checked only once the text reaches its position. With mask "XXX-XXXX", typing
      // "1234" has '4' at index 3, so '-' is inserted there, giving "123-4".
      foreach (var pos in _positions)
        if (text.Length >= pos.Key + 1)
        {
          var c = pos.Value.ToString();
          if (text.Substring(pos.Key, 1) != c) text = text.Insert(pos.Key, c);
        }

      // Assigning only when the text changed stops the re-raised TextChanged from looping; the
      // second pass finds the literals already in place.
      if (entry.Text != text) entry.Text = text;
    }
  }
}
