/*
 * Supplies a default table of on/off flags keyed by integer id. A new dictionary is built on every
 * call, so a caller can change its copy without affecting later defaults or other callers.
 */
using System.Collections.Generic;
using Solrotec.LossReserving.UI.ViewModel.Model;
using static Solrotec.LossReserving.UI.ViewModel.TableExtension;

namespace Solrotec.LossReserving.UI.ViewModel.Utility
{
    public static class StatisticsVisibilityMap
    {
        /// <summary>
        /// Ids are sparse: 3 maps to true and 7 to false, while 1, 2, 4 and 5 have no entry.
        /// Reading an absent id through the indexer throws KeyNotFoundException, so callers that
        /// may meet unlisted ids need TryGetValue or ContainsKey plus their own fallback.
        /// </summary>
        public static Dictionary<int, bool> DefaultStatisticsVisibility()
        {
            // Keys must stay unique, because a repeated key in a collection initializer makes Add
            // throw when the method runs. The grouping into lines is only for reading, and the
            // order of entries has no effect on lookups.
            return new Dictionary<int, bool>
                {
                    {3, true}, {6, true}, {7, false}, {8, false}
                  , {11, true}, {12, false}, {13, false}, {14, false}, {15, false}, {16, true}, {17, false}, {18, false}
                  , {21, false}, {22, false}, {23, false}, {24, false}
                  , {25, true}, {26, false}
                  , {27, true}, {28, false}, {29, false}
                  , {30, true}, {31, true}
                  , {32, true}, {33, true}
                  , {34, true}, {35, true}
                  , {36, true}, {37, true}
                  , {40, true}
                  , {43, true}, {44, false}, {45, false}
                  , {49, false}, {50, false}, {51, false}, {52, false}, {53, false}, {54, false}, {55, false}, {56, false}, {57, true}, {58, false}, {59, false}, {60, false}
                  , {63, true}, {64, false}, {65, true}, {66, true}, {67, false}, {68, false}, {69, false}
                  , {82, false}, {83, false}, {84, false}, {85, false}, {86, false}, {87, false}, {88, false}, {89, false}
                  , {92, false}
                  , {95, true}, {96, true}, {97, false}, {98, true}
                  , {99, true}, {100, true}, {101, true}, {102, true}, {103, true}, {104, true}, {105, true}, {106, true}, {107, true}, {108, true}, {109, true}, {110, true}
                  , {111, true}, {112, true}, {113, true}, {114, true}, {115, true}, {116, true}, {117, true}, {118, true}, {119, true}, {120, true}, {121, true}, {122, true}, {123, true}, {124, true}, {125, true}, {126, true}, {127, true}, {128, true}
                  , {131, false}
                  , {132, true}
                  , {135, true}
                  , {138, true}
                  , {139, false}, {140, false}, {144, false}, {145, false}, {146, false}, {147, false}, {148, false}, {149, false}, {150, false}, {151, false}
                  , {152, true}, {153, false}, {154, false}, {155, false}
                  , {158,  true}, {159, false}, {160, true}, {161, true}, {162, false}, {163, false}, {164, false}, {165, false}, {166, false}, {167, false}, {168, false}, {169, false}, {170, false}, {171, false}, {172, false}, {173, false}
                  , {174, true}, {175, true}, {176, true}, {177, true}, {178, true}, {179, true}, {180, true}, {181, true}, {182, true}, {183, true}, {184, true}, {185, true}, {186, true}, {187, true}, {188, true}, {189, true}
                  , {190, true}, {191, true}, {192, true}, {193, true}, {194, true}, {195, true}, {196, true}, {197, true}, {198, true}, {199, true}, {200, true}, {201, true}, {202, true}, {203, true}, {204, true}, {205, true}
                  , {206, false}, {207, true}, {208, false}, {209, false}, {210, true}, {211, false}, {212, false}, {213, true}, {214, false}, {215, false}, {216, false}
                  , {227, true}, {228, false}, {229, true}, {230, true}, {231, true}, {232, true}, {233, false}, {234, true}, {235, true}, {236, true}, {237, true}, {238, true}, {239, true}, {240, true}, {241, true}, {242, true}, {243, false}
                  , {244, false}, {245, false}, {246, false}, {247, false}, {248, false}, {249, false}, {250, false}, {251, false}, {252, false}, {253, false}, {254, false}
                  , {255, true}, {256, true}
                  , {257, true}, {258, true}, {259, true}, {260, true}, {261, true}, {262, true}, {263, true}
                };
        }
    }

}
