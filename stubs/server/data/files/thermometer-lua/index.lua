-- lua/index.lua of "Thermometer", a sample device of the stand-in catalog (stubs/server).
-- Reads a 16-bit temperature in tenths of a degree from region 0, cell 0 of the device on the
-- first serial port and shows it in the units of the user's profile.
RESOURCE_LoadStrings("lua/strings.json")
UI_SetCaption(RESOURCE_GetString("caption"))
CORE_Print(RESOURCE_GetString("caption") .. " " .. PLATFORMSETTINGS_GetLuaVersion()
  .. ", platform " .. PLATFORMSETTINGS_GetPlatformVersion() .. ", " .. PLATFORMSETTINGS_GetOSVersion())

local panel = UI_StackPanelCreate(UI_ROOT_GRID_HANDLE, { orientation = UI_VERTICAL })
local status = UI_LabelCreate(panel, { text = { path = "no_port" } })
local value = UI_LabelCreate(panel, { text = "--", fontSize = 32 })

local region
local ports = FENNELIN_ComportList()
if ports.length > 0 then
  local connection = FENNELIN_ConnectionCreate(FENNELIN_SERIAL_PORT, { port = ports[1], addressBits = FENNELIN_ADDRESS_BITS_16 })
  region = FENNELIN_RegionAdd(connection, { number = 0, offset = 0, length = 2, byteOrder16 = { 1, 0 }, byteOrder32 = { 3, 2, 1, 0 } })
  UI_LabelUpdate(status, { text = ports[1] })
end

local function show()
  local celsius = FENNELIN_ReadInt16(region, 0) / 10
  if PLATFORMSETTINGS_GetMeasuring() == "imperial" then
    UI_LabelUpdate(value, { text = CORE_FloatToStr(celsius * 9 / 5 + 32, "0.0") .. " °F" })
  else
    UI_LabelUpdate(value, { text = CORE_FloatToStr(celsius, "0.0") .. " °C" })
  end
end

UI_ButtonCreate(panel, { text = { path = "read" }, click = function()
  if region == nil then return end
  FENNELIN_BufferUpdate(region, function(err, progress)
    if err ~= nil then
      CORE_Log(err)
    elseif progress == 100 then
      show()
    end
  end)
end })
