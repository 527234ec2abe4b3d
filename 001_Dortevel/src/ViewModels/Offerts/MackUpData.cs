using System.Collections.Generic;
using Dortevel.Model;

namespace Dortevel.ViewModels.Offerts
{
    /// <summary>
    /// Sample offers of the screen mock-ups, looked up by id. This version ships no sample offers
    /// (the list is empty): offers come from the server. Only OffertDetailViewModel.LoadData reads
    /// it, and nothing calls that method; the detail page gets its Post from the list it was
    /// opened from.
    /// </summary>
    public static class MackUpData
    {
        public static List<Post> Posts { get; } = new List<Post>();
    }
}
