/*
 * Service names list filled by the caller; null until set.
 */
using System.Collections.Generic;

namespace Jallevo.HMRC.MTD {
    public class person {
        public List<string> serviceNames { get; set; }
    }
}
