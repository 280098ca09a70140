/*
 * Unit tests for the Config operations of DataAccess on a throwaway database file, and for
 * CloneFull.ClonarCampos copying between two view trees of the same shape.
 */
using AppMapDFv2.Data;
using AppMapDFv2.Models;
using AppMapDFv2.Tool;
using System;
using System.IO;
using Xamarin.Forms;
using Xunit;

namespace AppMapDFv2.Tests
{
    public class CodigoTests
    {
        [Fact]
        public void DataAccess_GuardaActualizaLeeYBorraConfig()
        {
            // A database file of its own, apart from App.Database, so the first id is 1.
            var datos = new DataAccess(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db3"));
            var config = new Config { _nFechaInicioApp = new DateTime(2020, 1, 1) };
            datos.InsertConfig(config);
            // Each write is checked by polling until its effect shows, which allows it to finish
            // in the background.
            AppTests.Esperar(() => config._nID == 1);
            Assert.Single(datos.GetConfigMyApps());
            config._nFechaInicioApp = new DateTime(2021, 1, 1);
            datos.UpdateConfig(config);
            AppTests.Esperar(() => datos.GetConfigMyApp(config._nID).Result._nFechaInicioApp == config._nFechaInicioApp);
            datos.DeleteConfig(config);
            AppTests.Esperar(() => datos.GetConfigMyApps().Count == 0);
            datos.InsertConfig(new Config());
            datos.InsertConfig(new Config());
            AppTests.Esperar(() => datos.GetConfigMyApps().Count == 2);
            datos.Truncate();
            AppTests.Esperar(() => datos.GetConfigMyApps().Count == 0);
        }

        [Fact]
        public void ClonarCampos_CopiaLosHijosMenosFondoYPadre()
        {
            // Builds a Grid holding a StackLayout that holds one Image, so the two trees share a
            // shape.
            Grid Rejilla(double opacidad, string fuente, Color fondo)
            {
                var grid = new Grid { BackgroundColor = fondo };
                grid.Children.Add(new StackLayout { Children = { new Image { Opacity = opacidad, Source = fuente, BackgroundColor = fondo } } });
                return grid;
            }
            var original = Rejilla(0.3, "CDMX_Metro.png", Color.White);
            var clon = Rejilla(1, "CDMX_MexiBus.png", Color.Black);

            // Copies from original into clon, given the public properties of Grid.
            new CloneFull().ClonarCampos(original, original.GetType().GetProperties(), clon);

            // The clone's image takes the original's opacity and file but keeps its black
            // background and its own StackLayout as parent.
            var imagen = (Image)((StackLayout)clon.Children[0]).Children[0];
            Assert.Equal(0.3, imagen.Opacity);
            Assert.Equal("CDMX_Metro.png", imagen.Source.File);
            Assert.Equal(Color.Black, imagen.BackgroundColor);
            Assert.Same(clon.Children[0], imagen.Parent);
        }
    }
}
