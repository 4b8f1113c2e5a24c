/*
 * Checks the HTML loader and the mapper of named source items to importable properties. Loaded
 * HTML becomes typed element nodes, and text between tags becomes nodes named "text" whose
 * entities are decoded. A close tag of an ancestor closes any open children. MapByName pairs items
 * whose names match regardless of case and takes both out of their lists, and RemoveMapping puts
 * them back once.
 */
using System.Linq;
using System.Reflection;
using DorvaLix.Core;
using DorvaLix.Document.Html;
using DorvaLix.Document.Processing;
using Xunit;

namespace Elravan.Tests.Document
{
    public class DocumentTests
    {
        [Fact]
        public void HtmlTextBecomesElements()
        {
            // The attributes are written Class and SRC but read as class and Src. The whitespace
            // between the heading and the paragraph gives no node, since the paragraph is
            // Nodes[1].
            var doc = HtmlDocument.Load("<body><h2 Class=\"t\">Title</h2>\n  <p>One &amp; <b>two</b><br/>three<img SRC='a.png'>four</p><ul><li>x</li><li>y</li></ul>tail</body>");

            var body = doc.Body;
            var heading = Assert.IsType<HtmlHeadingElement>(body.Nodes[0]);
            Assert.Equal(2, heading.Level);
            Assert.Equal("t", heading.Attributes["class"]);
            Assert.Equal("Title", heading.InnerText);

            var paragraph = Assert.IsType<HtmlBlockElement>(body.Nodes[1]);
            // Both the <br/> and the text three come back as nodes named text.
            Assert.Equal(new[] { "text", "b", "text", "text", "img", "text" }, paragraph.Nodes.Select(n => n.Name));
            Assert.Equal("One & ", paragraph.Nodes[0].Content);
            Assert.Equal("a.png", Assert.IsType<HtmlImageElement>(paragraph.Nodes[4]).Src);
            Assert.Equal("four", paragraph.Nodes[5].Content);

            Assert.Equal(new[] { "x", "y" }, Assert.IsType<HtmlListElement>(body.Nodes[2]).Items.Select(i => i.InnerText));
            Assert.Equal("tail", body.Nodes[3].Content);
        }

        [Fact]
        public void HtmlCloseTagOfAnAncestorClosesOpenChildren()
        {
            var doc = HtmlDocument.Load("<div><p>x</div>after");

            Assert.Equal(new[] { "div", "text" }, doc.Nodes.Select(n => n.Name));
            Assert.Equal("x", doc.Nodes[0].Nodes[0].InnerText);
            // A lone & that starts no entity is kept as it is, and text without tags loads as one
            // text node.
            Assert.Equal("plain & text", HtmlDocument.Load("plain & text").Nodes.Single().Content);
        }

        private class Target
        {
            /// <summary>
            /// This item is named Customer Name, while City, given no name, is named after its
            /// property, as the lists below show.
            /// </summary>
            [Importable("Customer Name")]
            public string Name { get; set; }

            [Importable]
            public string City { get; set; }
        }

        private class TargetMapper : Mapper<NamedDataItem, TypedDataItem>
        {
            public TargetMapper(NamedDataCollection source, TypedDataCollection destination)
            {
                SourceList = source;
                DestinationList = destination;
            }
        }

        [Fact]
        public void MapperMapsByNameAndRemovingAMappingReturnsEachItemOnce()
        {
            // The lower-case customer name still maps to Customer Name, while Zip matches no
            // property and stays unmapped.
            var source = new NamedDataCollection { new NamedDataItem { Name = "customer name" }, new NamedDataItem { Name = "Zip" } };
            var destination = new TypedDataCollection();
            destination.LoadImportableProperties(typeof(Target));
            var mapper = new TargetMapper(source, destination);

            mapper.MapByName();

            var mapping = Assert.Single(mapper.MappingList);
            Assert.Equal("Name", ((TypedDataItem)mapping.Destination).Property.Name);
            Assert.Equal(new[] { "Zip" }, source.Select(s => s.Name));
            Assert.Equal(new[] { "City" }, destination.Select(d => d.Name));

            Assert.True(mapper.RemoveMapping(mapping));
            Assert.False(mapper.RemoveMapping(mapping));
            Assert.Equal(2, source.Count);
            // Returned items go to the end of their lists, so City now comes before Customer Name.
            Assert.Equal(new[] { "City", "Customer Name" }, destination.Select(d => d.Name));


            // With multiple mappings allowed, the destination item stays in its list while mapped.
            // Removing the mapping therefore adds no second copy, and the loaded order holds.
            var shared = new TypedDataCollection(allowMultipleMappings: true);
            shared.LoadImportableProperties(typeof(Target));
            var sharedMapper = new TargetMapper(source, shared);
            sharedMapper.MapByName();
            sharedMapper.RemoveMapping(sharedMapper.MappingList.Single());
            Assert.Equal(new[] { "Customer Name", "City" }, shared.Select(d => d.Name));
        }
    }
}
