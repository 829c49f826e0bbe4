/*
 * Declares a knowledge type's parent id, title, input items and modifiers, as private fields only.
 */
using System;
using System.Collections.Generic;

namespace Scripts.Core.Game.Network.Dto
{
    public class KnowledgeTypePayloadDto
    {
        private Int64? parentId;
        private String title;
        private List<ItemInstanceDto> input;
        private List<ModifierDto> modifiers;
    }
}
